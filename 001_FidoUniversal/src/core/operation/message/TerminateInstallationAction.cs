/*
 * Sends a device disconnection and reports success. The override does not call TerminateAction's
 * steps, so the action state and request masks stay as they were.
 */
using FidoUniversal.core.device;

namespace FidoUniversal.core.operation.message
{
	public class TerminateInstallationAction : TerminateAction
	{
		public TerminateInstallationAction(CoreContext context, FidoUniversal.jsLayer.Message message)
			: base(context, message)
		{
		}

		protected override bool doExecute(object data)
		{
			CurrentDevice.putDeviceDisconnection ();
			return true;
		}
	}
}
