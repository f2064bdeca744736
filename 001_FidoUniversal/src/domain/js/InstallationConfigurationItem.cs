/*
 * Flat record of installation settings. It holds up to four named points with IDs, a cable, two
 * shunt pairs, on and off times, position and address, and hardware options. Nullable fields keep
 * an unset value apart from zero.
 */
using System;


namespace FidoUniversal.domain.js
{
    public class InstallationConfigurationItem
    {
        public String firstPointName;
        public int? firstPointID;
        public String secondPointName;
        public int? secondPointID;
        public String thirdPointName;
        public int? thirdPointID;
        public String fourthPointName;
        public int? fourthPointID;
        public int? cableID;
        public Boolean enableAC;
        public double? measureOffset;
        public int? shuntMilliAmpere;
        /// <summary>
        /// Two shunt pairs, each a current with its matching voltage in milli units.
        /// </summary>
        public int? shuntMilliVoltage;
        public int? shunt2MilliAmpere;
        public int? shunt2MilliVoltage;
        public int? onTime;
        public int? offTime;
        public double? latitude;
        public double? longitude;
        public String address;
        public String place;
        public int? changedDeviceID;
        public Boolean externalBox;
        public Boolean externalAntenna;
        public int? ibkCyclicSwitchType;
    }
}
