using Plugin.BLE.Abstractions;

using FidoUniversal.domain.js;
using System;

using FidoUniversal.core.device;

namespace FidoUniversal.core.operation.async {
	/// <summary>
	/// OBJECT TO NOTIFY THE CHANGE IN CONNECTION TOWARDS THE DEVICE
	/// </summary>
	public class NotifyConnectionStatus : AsyncOperation {
		private BluetoothState state;

		/// <summary>
		/// INSTANTIATES THE OBJECT
		/// </summary>
		/// <param name="context">APPLICATION CONTEXT</param>
		/// <param name="device">DEVICE TO COMMUNICATE WITH</param>
		/// <param name="state">INPUT STATE REFERRED TO THE DEVICE</param>
		public NotifyConnectionStatus(CoreContext context, DeviceCommunication device, BluetoothState state) : base(context, device, "onDeviceStatusChange") {
			this.state = state;
		}

		public override Object doExecute() {
			// The codes sent to the UI are 1 for unavailable, 2 for unauthorized, 3 for off, 4 for
			// on, and 5 for on with an open device. Any other state stays 0 and sends nothing.
			int currentStatus = 0;
			SimpleDevice simpleDevice = null;
			switch (state) {
				case BluetoothState.Unavailable:
					currentStatus = 1;
					break;

				case BluetoothState.Unauthorized:
					currentStatus = 2;
					break;

				case BluetoothState.Off:
					currentStatus = 3;
					break;

				case BluetoothState.On:
					currentStatus = 4;
					//SEND ALSO THE SIMPLIFIED VERSION DEVICE OBJECT IN CASE THE DEVICE IS CONNECTED
					if (device != null && device.Open) {
						currentStatus = 5;
						simpleDevice = device.SimpleDevice;
						// This sets the flag on the object the device returns, so the UI is told
						// the device is connected.
						simpleDevice.connected = true;
					}
					break;
			}

			//SEND EVENT ONLY IN CASE A RELEVANT STATUS IS FOUND
			return currentStatus != 0 ? new Pair<int, SimpleDevice>(currentStatus, simpleDevice) : (object)null;
		}
	}
}
