using System.Threading;

using FidoUniversal.core.device;
using System;

namespace FidoUniversal.core.operation.async {
	/// <summary>
	/// ASYNCHRONOUS TASK THAT CAN BE STOPPED
	/// </summary>
	public abstract class StoppableAsyncOperation : AsyncOperation {
		protected internal CancellationTokenSource cancellationSource; //SOURCE OF CANCELLATION TOKENS

		protected internal abstract bool doRun();

		/// <summary>
		/// INSTANTIATES AN ASYNC OPERATION
		/// </summary>
		/// <param name="context">APPLICATION CONTEXT</param>
		/// <param name="device">THE DEVICE</param>
		/// <param name="name">NAME OF THE OPERATION</param>
		public StoppableAsyncOperation(CoreContext context, DeviceCommunication device, string name) : base(context, device, name) {
			cancellationSource = new CancellationTokenSource(); //PRE-CONSTRUCT THE SOURCE OF CANCELLATION TOKENS
		}

		/// <summary>
		/// EXECUTES THE OPERATION
		/// </summary>
		/// <returns><code>true</code> IF THE OPERATION IS SUCCESSFULLY EXECUTED, <code>false</code> OTHERWISE</returns>
		public override bool execute() {
			bool success = false;

			try {
				// Any exception is logged and turned into a false result, so callers never see it
				// thrown.
				success = doRun(); //EXECUTE
			}
			catch (Exception ex) {
				context.Logger.error("EXCEPTION OCCURRED IN ASYNC OPERATION \"{0}\"!!!", this);
				context.Logger.exception(ex);
			}

			return success;
		}

		/// <summary>
		/// Stoppable operations override execute() and run doRun(), so this method is never reached
		/// through execute().
		/// </summary>
		public override Object doExecute() { //NOT IN USE
			return null;
		}

		public void Stop() {
			// Cancellation is one-way; the source is made once per instance, so a stopped
			// operation cannot be run again.
			cancellationSource.Cancel();
		}
	}
}
