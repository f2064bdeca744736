/*
 * Callbacks for device messages; each call passes the listener along, and responses come paired
 * with their originating notify.
 */
namespace GalviNia.device
{
	public interface IDeviceMessageListener
	{
		void onDeviceMessageNotify(DeviceMessage notify, IDeviceMessageListener listener);

		void onDeviceMessageResponse(DeviceMessage response, DeviceMessage notify, IDeviceMessageListener listener);
	}
}
