/*
 * Device-level callbacks on top of message notifications: missing COM port, device and port
 * connect and disconnect, and firmware update start, progress and completion.
 */
namespace GalviNia.device
{
	using GalviNia.message.bin;

	public interface IDeviceListener : IDeviceMessageListener
	{
		void onDeviceComPortDoesNotExist(string portname);

		/// <summary>
		/// device associated to the com 
		/// </summary>
		/// <param name="birth"></param>
		void onDeviceConnected(BinBirth birth);

		void onDeviceDisconnect();

		void onPortConnected(string portname);

		void onPortDisconnected();

		void onDeviceFirmwareUpdateStart();

		void onDeviceFirmwareUpdateProgress(int completed, int total, int remaining);

		/// <summary>
		/// Completion reports both success and whether the update was stopped.
		/// </summary>
		void onDeviceFirmwareUpdateComplete(bool success, bool stopped);
	}
}
