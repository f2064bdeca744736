/*
 * Prepares the firmware-update view for the device of the current action. The device configuration
 * comes from the action, or is read from the device manager and cached on the action when absent.
 * SearchFirmwareUpdate then picks a firmware for it from the database. The result gives the view
 * the current and candidate versions, the firmware ID to install (-1 when none) and whether an
 * update is offered.
 */
using FidoUniversal.core.operation.simple;
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.ui;
using FidoUniversal.utility;
using GalviNia.logger;

namespace FidoUniversal.core.operation.show
{
    public class ShowDeviceFirmwareUpdate : ShowOperation
    {
        public ShowDeviceFirmwareUpdate(CoreContext context, ViewDescriptor viewDescriptor) : base(context, viewDescriptor, false)
        {
            this.viewDescriptor = viewDescriptor;
            this.listener = new listener.ShowListener(this.context);
        }

        protected override bool doExecute()
        {
            var fidoConfig = context.currentAction.DeviceConfiguration;
            if (fidoConfig == null)
            {
                fidoConfig = context.deviceManager.GetCurrentDeviceInfo();
                context.currentAction.DeviceConfiguration = fidoConfig;
            }
            var deviceTextInfo = FidoJSDomainConverter.toDeviceTextInfo(fidoConfig);
            // A device with no known firmware version counts as version 0, so any candidate with a
            // positive version is newer.
            var currentVersion = fidoConfig.FirmwareVersion ?? 0;
            var updateNecessity = 0;
            Firmware updatedFirmware = null;

            var operation = new SearchFirmwareUpdate(context, fidoConfig);
            operation.execute();
            updatedFirmware = operation.UpdatedFirmware;
            int? updatedVersion = null;
            int? updatedID = -1;
            if (updatedFirmware != null)
            {
                updatedVersion = updatedFirmware.FirmwareVersion;
                var allowUpgradeVersion = context.configuration.GetBooleanValue("Application.FirmwareDowngrade", false);
                // A strictly newer candidate is always offered; e.g. current 12 and candidate 14
                // gives updateNecessity 1.
                if (currentVersion < updatedVersion.GetValueOrDefault() && updatedVersion != null)
                {
                    updateNecessity = 1;
                }
                else if (allowUpgradeVersion)
                {
                    // With Application.FirmwareDowngrade set, any candidate whose version differs
                    // is also offered, so current 14 and candidate 12 gives 1 as well. Equal
                    // versions are not offered.
                    if (currentVersion != updatedVersion.GetValueOrDefault() || updatedVersion == null)
                    {
                        updateNecessity = 1;
                    }
                }
                if (updateNecessity == 1)
                {
                    // The ID is exposed only when an update is offered; otherwise updateID stays
                    // -1 even if a candidate was found.
                    updatedID = updatedFirmware.FirmwareID;
                }
            }


            object result = new
            {
                fwVersion = currentVersion,
                fwVersionUpgrade = updatedVersion,
                updateID = updatedID,
                devInfo = deviceTextInfo,
                updateNecessity = updateNecessity,
                erasedMemoryNeeded = CurrentDevice.isEraseMemoryNeededOnFirmware()
            };

            setData(result, "");
            return true;
        }
    }
}
