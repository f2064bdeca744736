using TorneLor.util;
using TorneLor.utility;
using GalviNia.message;
using GalviNia.message.txt;

using FidoUniversal.core.operation;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.ui;
using FidoUniversal.utility;

namespace FidoUniversal.core.device {
	/// <summary>
	/// OBJECT TO ACCESS A BRIDGED_BLE DEVICE AND COMMUNICATE WITH IT
	/// </summary>
	public class BridgedDeviceCommunication : DeviceCommunication {
		/// <summary>
		/// INSTANTIATES THE OBJECT
		/// </summary>
		/// <param name="context">APPLICATION CONTEXT</param>
		public BridgedDeviceCommunication(CoreContext context) : base(context) {
		}
	}
}
