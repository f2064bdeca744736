/*
 * Measuring point record with its system, device, cable, shunt values and location. Only latitude
 * and longitude are nullable; the other numbers default to 0.
 */
using System;


namespace FidoUniversal.domain.js
{
    public class SimplePoint
    {
        public int pointID;
        public String pointName;
        public int systemID;
        public String systemName;
        public int deviceID;
        public int cableID;
        public int shuntMilliAmpere;
        public int shuntMilliVoltage;
        public String address;
        public String place;
        public double? latitude;
        public double? longitude;
    }
}
