/*
 * Finds the firmware to offer for a device configuration. execute lists the firmwares of the
 * device's class from the main database, and getNewestFirmware returns the first compatible one in
 * preferred order. The result is read through UpdatedFirmware and is null when none fits.
 */
using FidoUniversal.domain;
using System.Collections.Generic;

namespace FidoUniversal.core.operation.simple
{
    public class SearchFirmwareUpdate : BaseOperation
    {
        private FidoDeviceConfiguration deviceConfig;

        private Firmware updatedFirmware;

        public SearchFirmwareUpdate(CoreContext context, FidoDeviceConfiguration deviceConfig) : base(context)
        {
            this.deviceConfig = deviceConfig;
        }

        public Firmware UpdatedFirmware
        {
            get { return updatedFirmware; }
        }

        public override bool execute()
        {
            var filter = new Firmware();
            filter.DeviceClass = deviceConfig.DeviceClass;
            var list = context.mainDatabaseManager.listFirmwares(filter);
            updatedFirmware = getNewestFirmware(list, deviceConfig, (int)context.getCurrentDomainID());
            return true;
        }

        private Firmware getNewestFirmware(List<Firmware> list, FidoDeviceConfiguration deviceConfig, int currentDomain)
        {
            Firmware result = null;
            if (list != null)
            {
                // Sorts higher DomainID first, with null counted as -1, and within a domain the
                // highest firmware version first. E.g. (domain 3, v5), (domain 3, v7), (null, v9)
                // sort to v7, v5, v9.
                list.Sort((x, y) => {
                    var mainResult = 0;
                    if (x == y)
                    { mainResult = 0; }
                    else if (x == null)
                    { mainResult = -1; }
                    else if (y == null)
                    { mainResult = 1; }
                    else
                    {
                        mainResult = (-1) * (x.DomainID ?? -1).CompareTo(y.DomainID ?? -1);
                        if (mainResult == 0)
                            mainResult = (-1) * (x.FirmwareVersion ?? 0).CompareTo(y.FirmwareVersion ?? 0);
                    }

                    return mainResult;
                });

                foreach (var firmware in list)
                {
                    // Only generic firmware (DomainID null or -1) or firmware of the current
                    // domain is eligible. So, for a current domain ID above -1, a compatible
                    // firmware of that domain wins over any generic one regardless of version.
                    if (firmware.DomainID == null || firmware.DomainID == -1 || firmware.DomainID == currentDomain)
                    {

                        if (isCompatible(firmware, deviceConfig))
                        {
                            result = firmware;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        private bool isCompatible(Firmware firmware, FidoDeviceConfiguration deviceConfig)
        {
            return
                isStrictValueCompatible(firmware.DeviceClass, deviceConfig.DeviceClass) &&
                isStrictValueCompatible(firmware.BoardRevision, deviceConfig.BoardRevision);
        }

        /// <summary>
        /// Both values must be present and equal; a null on either side is never compatible.
        /// </summary>
        private bool isStrictValueCompatible(int? v1, int? v2)
        {
            return (v1 != null &&
                    v2 != null) &&
                    (v1.Value == v2.Value);
        }

        private bool isValueCompatible(int? v1, int? v2)
        {
            return (v1 == null || v2 == null || v1.Value == 0 || v2.Value == 0
                || v1.Value == v2.Value);
        }
    }
}
