/*
 * Stops the device server connection's async operation and returns the device manager's result for
 * that stop.
 */
using FidoUniversal.core.operation.async;
using System;

namespace FidoUniversal.core.operation.message
{
	public class StopDeviceServerConnection : MessageOperation<Object>
	{
		

		public StopDeviceServerConnection(CoreContext context, FidoUniversal.jsLayer.Message message)
			: base(context, message)
		{
		}

		protected override bool doExecute(object data)
		{
			return context.deviceManager.StopAsyncOperation<DeviceServerConnectionRequest>();
		}
	}
}
