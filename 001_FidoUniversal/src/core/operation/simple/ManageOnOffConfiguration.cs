/*
 * Decides whether the instant-off on/off cycle of the current action's device can be configured,
 * and updates that DeviceConfiguration in place. A PBT sampler counts as detected when the cable
 * has one and an enabled continuous on/off sampler exists, or in monitor mode. Only a capable
 * device with a detected PBT goes on to read or disable the on/off configuration on the device.
 * Cycle-on and cycle-off are cleared when no PBT is detected, and in monitor mode when custom IOFF
 * is set but was not read.
 */
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.odata;
using FidoUniversal.utility;
using GalviNia.logger;
using GalviNia.message.id;
using TorneLor.utility;
using FidoUniversal.jalroza.domain.id;

namespace FidoUniversal.core.operation.simple
{
    public class ManageOnOffConfiguration : BaseOperation
    {
        private bool monitorAction;

        public ManageOnOffConfiguration(CoreContext context, bool monitorAction) : base(context) { this.monitorAction = monitorAction; }

        public override bool execute()
        {
            var fidoConfig = context.currentAction.DeviceConfiguration;
            // Reset first, so the flag is true only when this run reads the on/off configuration
            // from the device.
            fidoConfig.InstantOffDeviceConfigurable = false;
            var capablePBT = IDeviceVersion.isOnOffConfigurationCapable(fidoConfig);
            var pbtDetected = isOnOffConfigured(fidoConfig) || monitorAction;
            var isOnOffConfigurable = (capablePBT && pbtDetected);
            Logger.debug("DEVICE CAN MANAGE ON OFF = {0} BECAUSE CAPABLE={1} AND PBT={2}", isOnOffConfigurable, capablePBT, pbtDetected);
            fidoConfig.InstantOffPbtSampler = pbtDetected;
            if (!pbtDetected)
            {
                fidoConfig.CycleOn = null;
                fidoConfig.CycleOff = null;
                Logger.debug("AVOID TO CHANGE CYCLE-ON AND CYCLE-OFF IF PBT NOT CONFIGURED");
            }
            if (isOnOffConfigurable)
            {
                manageOnOffConfiguration(fidoConfig);
            }

            if (monitorAction && !fidoConfig.InstantOffDeviceConfigurable && fidoConfig.CustomIoff)
            {
                fidoConfig.CycleOn = null;
                fidoConfig.CycleOff = null;
            }

            return true;
        }

        private bool isOnOffConfigured(FidoDeviceConfiguration device)
        {
            if (device == null)
                return false;
            var isOnOffConfigured = ICable.hasIOffPbt(device.Cable ?? 0);
            Logger.debug("CABLE {0} HAS PBT SAMPLER {1}", device.Cable, isOnOffConfigured);
            // When the cable has a PBT but no sampler list, the cable alone decides. With a list,
            // at least one sampler must be both enabled and on/off continuous.
            if (isOnOffConfigured && device.ListSamplerConfigurations != null)
            {
                isOnOffConfigured = false;
                foreach (var sampler in device.ListSamplerConfigurations)
                {
                    if (IBinaryStatusID.isTrue(sampler.Enabled) && IBinaryStatusID.isTrue(sampler.OnOffContinuos))
                    {
                        isOnOffConfigured = true;
                        Logger.debug("FOUND PBT SAMPLER ENABLED ON SAMPLERID {0}", sampler.SamplerID);
                        break;
                    }
                }
            }

            return isOnOffConfigured;
        }

        private void manageOnOffConfiguration(FidoDeviceConfiguration device)
        {
            // Both ActivateIOff24 and CustomIoff are needed to request the current configuration;
            // a null reply leaves InstantOffDeviceConfigurable false.
            if (device.ActivateIOff24 && device.CustomIoff)
            {
                Logger.debug("CUSTOM IOFF CONFIGURABLE. REQUESTING...");
                var currentOnOff = CurrentDevice.putOnOffConfigurationRequest();
                if (currentOnOff != null)
                {
                    FidoJSDomainConverter.populateOnOffConfiguration(device, currentOnOff);
                    device.InstantOffDeviceConfigurable = true;
                }
            }
            else if (!monitorAction)
            {
                // Outside monitor mode, a device that cannot use custom IOFF gets an inactive
                // on/off configuration written to it; in monitor mode nothing is sent.
                Logger.debug("CUSTOM IOFF NOT CONFIGURABLE. DISABLING...");
                FidoOnOffConfiguration item = new FidoOnOffConfiguration();
                item.Active = false;
                CurrentDevice.putOnOffConfiguration(item, device);
            }
        }
    }
}
