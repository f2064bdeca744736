using TorneLor.exception;
using TorneLor.logging;
using TorneLor.util;
using GalviNia.message.txt;
using Plugin.BLE.Abstractions.Contracts;

using FidoUniversal.core.operation;
using FidoUniversal.domain.js;
using FidoUniversal.exceptions;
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
