/*
 * Starts the device server connection as an async operation on the device manager and reports
 * success at once, without waiting for the connection.
 */
using FidoUniversal.core.operation.async;
using System;

namespace FidoUniversal.core.operation.message
{
	public class StartDeviceServerConnection : MessageOperation<Object>
	{
		public StartDeviceServerConnection(CoreContext context, FidoUniversal.jsLayer.Message message)
			: base(context, message)
		{
		}

		protected override bool doExecute(object data)
		{
			context.deviceManager.StartAsyncOperation<DeviceServerConnectionRequest>();

			return true;
		}
	}
}
