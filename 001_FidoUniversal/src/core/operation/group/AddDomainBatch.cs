/*
 * Adds a domain through the cloud, then syncs that domain's app configurations, then syncs users,
 * stopping at the first step that fails. After each step the same message is updated with that
 * step's success and error code and sent as a callback, so the view gets between one and three
 * callbacks. When the chain stops early, progress is pushed to step 3 of 3 at 100 percent.
 */
using System;
using GalviNia.logger;
using FidoUniversal.core;
using FidoUniversal.core.operation;
using FidoUniversal.core.operation.synchronization.server;
using FidoUniversal.domain;

using FidoUniversal.core.operation.synchronization.cloud;
using FidoUniversal.core.operation.listener;
using FidoUniversal.jsLayer;
using FidoUniversal.core.operation.show;

using FidoUniversal.db;

namespace FidoUniversal.core.operation.group
{
	public class AddDomainBatch : GroupOperation
	{
		Message message;

		/// <summary>
		/// The step total of three matches the three chained operations.
		/// </summary>
		public AddDomainBatch (CoreContext context, Message message) : base (context, 3)
		{
			this.message = message;
		}

		public override bool execute()
		{

			Boolean success;

			var addDomainOp = new AddDomainCloud (context, (Domain) message.data);

			success = addDomainOp.execute ();

			message.success = success;
			message.error = addDomainOp.operationError;
			context.viewController.notifyCallback (message);

			if (success) {

				var domainID = addDomainOp.domain.DomainID;
				var op3 = new SyncAppConfigurations (context, domainID, false);
				success = op3.execute ();

				message.success = success;
				message.error = op3.operationError;
				context.viewController.notifyCallback (message);

				if (success) {
					
					var op4 = new SyncUsers (context, null, null);

					success = op4.execute ();				

					message.success = success;
					message.error = op4.operationError;
					context.viewController.notifyCallback (message);

				} else {
					onGroupProgress (3, 3, null, 100);
				}
					
			} else {
				onGroupProgress (3, 3, null, 100);
			}

			return success;
		}

		protected override void onGroupComplete ()
		{

		}

	}
}
