/*
 * Lightweight device record holding identity, status readings, firmware and class data, and bridge
 * links. ParseName derives deviceClass from the name. Equals matches two records by GUID or by ID.
 * ToString builds a one-line text for display or logging.
 */
using System;
using System.Linq;

using TorneLor.utility;
using GalviNia.message.id;


namespace FidoUniversal.domain.js
{
    public class SimpleDevice
    {
        public int deviceID;
        public String deviceName;
        public Boolean connected;
        public String deviceUrl;
        public String deviceGuid;
        public int rssi;
        public int battery;
        public int restartCounter;
        public int? externalVoltage;
        public int? chargingCurrent;

        public int? firmwareVersion;

        public int? deviceClass;
        public int? deviceClassMask;
        public int? deviceCustomization;
        public int? boardRevision;

        // presentation
        public String typeText;

        // bridge
        public Boolean bridge;
        public Boolean onlyBridge;
        public Boolean bridgeEnabled;
        /// <summary>
        /// Links to another SimpleDevice. Neither Equals nor ToString looks at this link.
        /// </summary>
        public SimpleDevice bridgingDevice;


        /// <summary>
        /// Cuts the name at its last hyphen before passing it to IDeviceClass.parse. For example,
        /// "ABC-12" is parsed as "ABC", and with several hyphens only the final suffix is dropped.
        /// A name without a hyphen is parsed whole. A null or empty name leaves deviceClass
        /// unchanged, so an earlier value survives.
        /// </summary>
        public void ParseName()
        {
            if (deviceName != null && deviceName.Length > 0)
            {
                String deviceNameRoot = deviceName;
                int deviceNameExtension = deviceName.LastIndexOf("-");
                if (deviceNameExtension > -1)
                {
                    deviceNameRoot = deviceName.Substring(0, deviceNameExtension);
                }
                this.deviceClass = IDeviceClass.parse(deviceNameRoot);
            }
            return;
        }


        /// <summary>
        /// Devices match by deviceGuid when both sides have one, and by deviceID otherwise. An
        /// object that is not a SimpleDevice never compares equal. GetHashCode is not overridden.
        /// </summary>
        public override Boolean Equals(object obj)
        {
            Boolean areSameDevices = true;
            // A null obj fails the is test, so Equals(null) returns false.
            areSameDevices &= obj is SimpleDevice;
            if (areSameDevices)
            {
                SimpleDevice simpleDevice = (SimpleDevice)obj;
                if (deviceGuid != null && simpleDevice.deviceGuid != null)
                {
                    areSameDevices = deviceGuid.Equals(simpleDevice.deviceGuid);
                }
                else
                {
                    areSameDevices = (deviceID == simpleDevice.deviceID);
                }
            }
            return areSameDevices;
        }


        public override String ToString()
        {
            // Firmware is appended only when it has a value, the restart count only when positive,
            // and battery only when nonzero. A device with battery 0 therefore prints no battery
            // at all.
            AStringBuilder builder = new AStringBuilder();
            builder.Append(deviceName).Append(" (GUID ").Append(deviceGuid).Append(")");
            if (firmwareVersion.HasValue)
            {
                builder.Append(" FW ").Append(firmwareVersion);
            }
            if (restartCounter > 0)
            {
                builder.Append(" RESTART ").Append(restartCounter);
            }
            if (battery != 0)
            {
                builder.Append(" BATTERY ").Append(battery);
            }
            return builder.ToString();
        }
    }
}
