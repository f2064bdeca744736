using FidoUniversal.core.device;


using FidoUniversal.core.operation;

using GalviNia.message;
using GalviNia.message.txt;

namespace FidoUniversal.core.operation.async {
	/// <summary>
	/// SEND A REQUEST OF A DEVICE MONITOR AND RETURN THE RESPONSE
	/// </summary>
	public class MonitorRequest : AsyncOperation {
		/// <summary>
		/// INSTANTIATES A REQUEST
		/// </summary>
		/// <param name="context">APPLICATION CONTEXT</param>
		/// <param name="device">THE DEVICE</param>
		public MonitorRequest(CoreContext context, DeviceCommunication device) : base(context, device, AsyncOperation.EVENT_ON_DEVICE_MONITOR) {
		}

		/// <summary>
		/// FETCH THE CURRENT DEVICE MONITOR
		/// </summary>
		public override object doExecute() {
			// When the device gives no monitor, the null result means no event reaches the UI.
			return device.putDeviceMonitor(); //RETURN THE DEVICE MONITOR
		}
	}
}
