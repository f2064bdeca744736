/*
 * Sends an on/off configuration from the web layer to the connected device. Only when the device
 * accepts it are the same values copied into the current action's device configuration, so the
 * stored configuration does not hold values the device refused.
 */
using FidoUniversal.core.device;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.utility;

namespace FidoUniversal.core.operation.message
{
	public class ConfigureDeviceOnOff : MessageOperation<SimpleOnOffConfiguration>
	{
		public ConfigureDeviceOnOff(CoreContext context, FidoUniversal.jsLayer.Message message)
			: base(context, message)
		{
		}

		protected override bool doExecute(SimpleOnOffConfiguration data)
		{
			FidoDeviceConfiguration device = context.currentAction.DeviceConfiguration;

            FidoOnOffConfiguration onOff = FidoJSDomainConverter.parseSimpleOnOffConfiguration(data);
            bool success = CurrentDevice.putOnOffConfiguration(onOff, device);
            Logger.info(success, "CONFIGURE ON-OFF");

            if (success)
			{
                FidoJSDomainConverter.populateOnOffConfiguration(device, onOff);
			}
			return success;
		}
	}
}
