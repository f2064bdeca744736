using TorneLor.util;
using GalviNia.message.txt;

using FidoUniversal.core.operation;
using FidoUniversal.domain.js;
using FidoUniversal.ui;

namespace FidoUniversal.core.device {
	/// <summary>
	/// BLUETOOTH COMMUNICATION WITH A CATHODIC DEVICE
	/// </summary>
	public class CathodicDeviceCommunication : DeviceCommunication {
		/// <summary>
		/// INSTANTIATES THE OBJECT
		/// </summary>
		/// <param name="context">APPLICATION CONTEXT</param>
		public CathodicDeviceCommunication(CoreContext context) : base(context) {
		}
	}
}
