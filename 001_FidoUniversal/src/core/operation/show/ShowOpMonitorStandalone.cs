/*
 * Standalone device monitor view. Before the inherited monitor logic runs, it starts the device
 * monitor and makes sure the current action has a device configuration. When the device could be
 * read, it also makes sure the action has an installation, looked up in the database by device ID
 * with the first match copied into a new ReviewInstallation. ManageOnOffConfiguration then runs in
 * monitor mode. canConfigureOnOff returns false here.
 */
using FidoUniversal.core.operation.async;
using FidoUniversal.core.operation.simple;
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.odata;
using FidoUniversal.ui;

namespace FidoUniversal.core.operation.show
{
    public class ShowOpMonitorStandalone : ShowOperatorMonitor
    {
        public ShowOpMonitorStandalone(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor)
        {
            longLoading = true;
        }

        protected override bool canConfigureOnOff()
        {
            return false;
        }

        protected override bool doExecute()
        {
            var currentAction = context.currentAction;
            CurrentDevice.startDeviceMonitor();
            LoadDataFromDB(currentAction);
            // Runs after the configuration is loaded, since it reads and changes the action's
            // DeviceConfiguration.
            new ManageOnOffConfiguration(context, true).execute();
            var result = base.doExecute();
            // Request mask 4 is toggled on only after the base monitor has run.
            context.deviceManager.ToggleRequestMask(4, true);
            return result;
        }

        private void LoadDataFromDB(ReviewAction currentAction)
        {

            var fidoConfig = currentAction.DeviceConfiguration;
            if (fidoConfig == null)
            {
                fidoConfig = context.deviceManager.GetCurrentDeviceInfo();
                currentAction.DeviceConfiguration = fidoConfig;
                if (fidoConfig != null)
                {
                    context.configuration.FillDeviceConfiguration(fidoConfig);
                    context.configuration.FillModemConfiguration(fidoConfig.ModemConfiguration);
                }
            }
            var permanentInstallation = currentAction.ReviewInstallation;
            if (permanentInstallation == null && fidoConfig != null)
            {
                // A fresh installation is attached to the action even when the search finds
                // nothing, so the search is not repeated on the next call.
                permanentInstallation = new domain.ReviewInstallation();
                currentAction.ReviewInstallation = permanentInstallation;
                var searchedInstallation = new Installation();
                // Only reached when the device info could be read.
                searchedInstallation.DeviceID = fidoConfig.DeviceID;
                var installationList = DomainDS.listInstallations(searchedInstallation);
                if (installationList != null && installationList.Count > 0)
                {
                    var searchedInstallation2 = installationList[0];
                    permanentInstallation.PopulateInstallation(searchedInstallation2);
                }
            }
        }
    }
}
