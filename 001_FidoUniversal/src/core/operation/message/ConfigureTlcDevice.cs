/*
 * Applies sampler settings from the web layer to the current action's device configuration and
 * sends that configuration to the device, reporting progress along the way. The sampler list
 * changes the configuration in memory first. Then the current on/off configuration is sent, and
 * then the full device configuration, whose device events move progress to 35, 70 and 100. The
 * operation's result is the result of the device configuration send.
 */
using System.Collections.Generic;

using FidoUniversal.core.device;
using FidoUniversal.core.operation.simple;

using FidoUniversal.domain;
using FidoUniversal.core.operation.listener;
using FidoUniversal.domain.js;
using FidoUniversal.utility;
using TorneLor.utility;
using FidoUniversal.core.operation.async;
using FidoUniversal.jalroza.operation;
using FidoUniversal.jalroza.domain.id;
using FidoUniversal.webbabel.domain.mask;
using TorneLor.utility;

namespace FidoUniversal.core.operation.message
{
    public class ConfigureTlcDevice : MessageOperation<List<SimpleSampler>>
	{
        public ConfigureTlcDevice(CoreContext context, FidoUniversal.jsLayer.Message message)
			: base(context, message)
		{
        }

        protected override bool doExecute(List<SimpleSampler> data)
        {
            ReviewAction reviewAction = context.currentAction;

            // These changes are made before anything is sent, so they stay in the action's
            // configuration even if the device send fails.
            populateSamplerConfiguration(reviewAction.DeviceConfiguration, data);

            listener.onProgress(1, 1, "Sending Configuration", 0);

            //Send current ONOFF configuration
            new ManageOnOffConfiguration(context, false).execute();

            listener.onProgress(1, 1, "Requesting OnOff", 10);

            //Send Request
            bool success = CurrentDevice.putDeviceConfiguration(reviewAction.DeviceConfiguration, reviewAction.ReviewInstallation, this.OnDeviceProgess);

            // Sent whatever the outcome; only the returned value tells whether the device accepted
            // the configuration.
            listener.onProgress(0, 0, "Device Ready", 100);

            return success;
        }

        private void populateSamplerConfiguration(FidoDeviceConfiguration deviceConfiguration, List<SimpleSampler> listSimpleSamplers)
        {
            // A null list leaves the configuration unchanged.
            if (listSimpleSamplers != null)
            {
                IMap<int, FidoSamplerConfiguration> mapSamplerConfiguration = deviceConfiguration.getMapSamplerConfiguration();

                FidoSamplerConfiguration samplerConfiguration;
                foreach (SimpleSampler simpleSampler in listSimpleSamplers)
                {
                    // Samplers whose IDs are not already in the map are skipped, so the web layer
                    // can only change existing samplers, not add new ones.
                    if (mapSamplerConfiguration.ContainsKey(simpleSampler.samplerID))
                    {
                        samplerConfiguration = mapSamplerConfiguration[simpleSampler.samplerID];
                        // samplerActive goes through IBinaryStatusID.getStatus to become Enabled;
                        // multiplier is copied to ScalingFactor as given.
                        samplerConfiguration.Enabled = IBinaryStatusID.getStatus(simpleSampler.samplerActive);
                        samplerConfiguration.ScalingFactor = simpleSampler.multiplier;
                    }
                }
            }
        }

        private bool isOnOffConfigured(FidoDeviceConfiguration device)
        {
            if (device == null)
            {
                return false;
            }

            bool hasIOFF = GalviNia.message.id.ICable.hasIOffPbt(device.Cable == null ? 0 : (int)device.Cable);

            if (hasIOFF && device.ListSamplerConfigurations != null)
            {
                hasIOFF = false;
                foreach (FidoSamplerConfiguration configuration in device.ListSamplerConfigurations)
                {
                    if (IBinaryStatusID.isTrue(configuration.Enabled) && IBinaryStatusID.isTrue(configuration.OnOffContinuos))
                    {
                        hasIOFF = true;
                        break;
                    }
                }
            }

            return hasIOFF;
        }

        private void manageOnOffConfiguration(FidoDeviceConfiguration device)
        {
            if (device.ActivateIOff24 && device.CustomIoff)
            {
                //Request ONOFF
                FidoOnOffConfiguration onOff = CurrentDevice.putOnOffConfigurationRequest();

                if (onOff != null)
                {
                    FidoJSDomainConverter.populateOnOffConfiguration(device, onOff);

                    device.InstantOffDeviceConfigurable = true;
                }

            }
            else
            {
                //Disable ONOFF for intant MODE
                FidoOnOffConfiguration onOffConfiguration = new FidoOnOffConfiguration();
                onOffConfiguration.Active = false;

                CurrentDevice.putOnOffConfiguration(onOffConfiguration, device);
            }
        }


        /// <summary>
        /// Maps device events to fixed percentages; any other event type produces no progress.
        /// </summary>
        private void OnDeviceProgess(DeviceCommunication.EventType eventType, bool success)
        {
            switch (eventType)
            {
                case DeviceCommunication.EventType.ON_DEVICE_CONFIGURATION:
                    listener.onProgress(1, 1, "Device Configuration", 35);
                    break;
                case DeviceCommunication.EventType.ON_SAMPLER_CONFIGURATION:
                    listener.onProgress(1, 1, "Sampler Configuration", 70);
                    break;
                case DeviceCommunication.EventType.ON_MEASURE_READY:
                    listener.onProgress(1, 1, "Device Ready", 100);
                    break;
            }
        }
	}
}
