using System;
using GalviNia.logger;
using FidoUniversal.core;
using FidoUniversal.domain;
using FidoUniversal.db;
using FidoUniversal.core.operation;

namespace FidoUniversal.core.operation
{
	/// <summary>
	/// Runs a "do" step and then a "show" step. A failure in either one rolls the view manager back
	/// to the previous view.
	/// </summary>
	public class ChangeViewOperation : BaseOperation
	{
		private BaseOperation doOperation;
		private BaseOperation showOperation;

		public ChangeViewOperation(CoreContext context, BaseOperation doOperation, BaseOperation showOperation) : base(context)
		{
			this.doOperation = doOperation;
			this.showOperation = showOperation;
		}

		/// <summary>
		/// Always returns true, so callers cannot detect a failed step from the result. Failures
		/// show up only through the log and the reverted view.
		/// </summary>
		public override bool execute()
		{
			Boolean doSuccess = true;
			Boolean showSuccess = true;

			//Executes do
			if (doOperation != null) 
			{
				doSuccess = doOperation.execute();
			}
			
			// A missing doOperation counts as success, so the show step still runs.
			if (!doSuccess) 
			{
				//If an error is generated in do, the view is not loaded
				revertChangeView (doOperation);
			}

			//Executes show
			if (doSuccess && showOperation != null) 
			{
				// The show step is skipped when doOperation failed, so the view is never reverted
				// twice.
				showSuccess = showOperation.execute();

				if (!showSuccess) 
				{
					//If an error is generated in show, the view is already loaded so we need to revert the view change and execute again the previous show operation
					revertChangeView (showOperation);
				}
			}

			return true;
		}

		/// <summary>
		/// The operation is passed to the log format, so its ToString() is what appears in the
		/// error message.
		/// </summary>
		void revertChangeView(BaseOperation operation)
		{
			context.Logger.error ("ERROR EXECUTING OPERATION \"{0}\"!! REVERTING VIEW CHANGE", operation);

			context.viewManager.revertChangeView ();
		}

	}
}
