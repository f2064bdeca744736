/*
 * Builds the data for the installation configuration view of the current action. The device
 * configuration is reused from the action, or read once through getCurrentDevice and filled from
 * the application configuration; it drives the cable list and the AC flag. An installation already
 * under review replaces the default configuration item. Settings and local mode decide point
 * editing, the free first point search and whether measure offsets are shown.
 */
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.ui;
using FidoUniversal.utility;
using GalviNia.message.id;
using System.Collections.Generic;
using TorneLor.utility;


namespace FidoUniversal.core.operation.show
{
    public class ShowOpInstallationConfiguration : AbstractInstallationConfiguration
    {
        public ShowOpInstallationConfiguration(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor) { }

        protected override bool doExecute()
        {
            var currentAction = context.currentAction;
            var fidoConfiguration = currentAction.DeviceConfiguration;
            if (fidoConfiguration == null)
            {
                fidoConfiguration = getCurrentDevice();
                currentAction.DeviceConfiguration = fidoConfiguration;
                // Filling is skipped when the device could not be read, so fidoConfiguration may
                // still be null below.
                if (fidoConfiguration != null)
                {
                    context.configuration.FillDeviceConfiguration(fidoConfiguration);
                    context.configuration.FillModemConfiguration(fidoConfiguration.ModemConfiguration);
                }
            }
            // The cable list stays empty if the device could not be read.
            List<int> listCables = fidoConfiguration != null ? getCableList(fidoConfiguration.DeviceClass) : new List<int>();
            // A one-element array whose slot stays null when the action has no current
            // installation, so the view always gets an array of length 1.
            var currentLocation = new object[1];
            if (currentAction.CurrentInstallation != null)
                currentLocation[0] = FidoJSDomainConverter.toSimplePoint(currentAction.CurrentInstallation);
            InstallationConfigurationItem currentConfiguration = new InstallationConfigurationItem();
            
            var useMeasureOffset = isUseMeasureOffset();
            var activeAC = context.configuration.GetBooleanValue("Application.EnableAc", true);
            currentConfiguration.enableAC = activeAC;
            var firstPointAssigned = false;
            var currentReviewInstallation = currentAction.ReviewInstallation;
            if (currentReviewInstallation != null)
            {
                // This replaces the default item, so the Application.EnableAc value set above no
                // longer applies. When the device is known, enableAC is instead taken from its
                // mask checked with value 8.
                currentConfiguration = FidoJSDomainConverter.toInstallationConfiguration(currentReviewInstallation, currentAction);
                if (fidoConfiguration != null)
                {
                    currentConfiguration.enableAC = BitMaskUtility.isAlmostOneBitSet(8, fidoConfiguration.DeviceMask ?? 0);
                }
                // firstPointSelected is reported true only when the reviewed configuration has
                // firstPointID -1, or in local mode.
                if (currentConfiguration.firstPointID == -1)
                {
                    firstPointAssigned = true;
                }
            }

            var searchFirstPoint = context.configuration.GetBooleanValue("Application.FreePointSearch", false);
            // Local mode forces the first point as selected and turns the free point search off,
            // whatever the settings say.
            if (context.configuration.LocalMode)
            {
                firstPointAssigned = true;
                searchFirstPoint = false;
            }

            object result = new
            {
                currentConfiguration = currentConfiguration,
                cableList = listCables,
                currentLocation = currentLocation,
                editEnabled = context.configuration.GetBooleanValue("Application.EditPoint", false),
                measureOffsetValues = useMeasureOffset,
                firstPointSelected = firstPointAssigned,
                useFreePoint = searchFirstPoint
            };
            setData(result, "currentConfiguration");
            return true;
        }
        private bool isUseMeasureOffset()
        {
            // Offsets are shown only to users holding right 10001; the result is logged at debug
            // level.
            var result = this.context.hasUserRight(10001);
            Logger.debug("MEASURE OFFSET ENABLED = {0}",result);
            return result;
        }
    }
}
