/*
 * Holds what one finished action produced, as public fields that are filled in and read directly;
 * the nullable ones stay null when a value is unknown.
 */
using System;


namespace FidoUniversal.domain.fido
{
    /// <summary>
    /// What the summary page shows of a finished action: point, installation data and device.
    /// </summary>
    public class ActionSummary
    {
        public int actionMode;
        public Boolean actionSuccess;

        public String pointName;
        public String address;
        public String place;
        public double? latitude;
        public double? longitude;
        public String systemName;
        public String plantName;

        /// <summary>
        /// Shunt, change-device, firmware, battery and signal values may be absent, while cable,
        /// deviceID and actionMode are plain ints that read 0 when unset.
        /// </summary>
        public int? shuntMilliVoltage;
        public int? shuntMilliAmpere;
        public int? shunt2MilliVoltage;
        public int? shunt2MilliAmpere;
        public int cable;
        public int? changeDeviceID;

        public int deviceID;
        public String deviceName;
        public int? firmwareVersion;
        public int? battery;
        public int? gsmSQ;
    }
}
