/*
 * Keeps one shared registry of device containers, filled once when Instance is first read. Each
 * entry is keyed by the string that DeviceContainer.DeviceKey builds from class, class mask and
 * customization. A lookup builds a throwaway container from the three values only to compute that
 * key.
 */
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.message.common.container;
using GalviNia.utility;

namespace GalviNia.message.common.container
{
    public class DeviceConfigurationMapping
	{
		private static DeviceConfigurationMapping INSTANCE;
		private readonly HashMap<string, DeviceContainer> DEVICES = new HashMap<string, DeviceContainer>();
		private DeviceConfigurationMapping()
		{
			initializeMapping();
		}

		public static DeviceConfigurationMapping Instance
		{
			get
			{
				if (INSTANCE == null)
				{
					INSTANCE = new DeviceConfigurationMapping();
				}
				return INSTANCE;
			}
		}

		private void initializeMapping()
		{
			// The registry holds this one entry: class 1, the G2C alkaline class mask and
			// customization 0. No cable configuration is pushed for it here.
			pushDevice(1, IDeviceClassMask.DEVICE_CLASS_G2C_ALKALINE, 0);
		}

		private DeviceContainer pushDevice(int? deviceClass, int? deviceClassMask, int? deviceCustomization)
		{
			DeviceContainer container = new DeviceContainer(deviceClass, deviceClassMask, deviceCustomization);
			DEVICES[container.DeviceKey] = container;
			return container;

		}

		private void pushDeviceConfiguration(DeviceContainer device, int cable, params PartitionScaleContainer[] scales)
		{
			device.pushConfiguration(cable, scales);
		}
		public virtual DeviceContainer getDeviceContainer(int? deviceClass, int? deviceClassMask, int? devicecustomization)
		{
			// Matching is by key string, so all three values, null included, must equal the ones
			// that were pushed.
			DeviceContainer container = new DeviceContainer(deviceClass, deviceClassMask, devicecustomization);
			return DEVICES[container.DeviceKey];
		}
	}
    

}
