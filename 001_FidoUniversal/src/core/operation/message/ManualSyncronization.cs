/*
 * Wraps a message operation so that any background sync is cancelled and the sync manager is
 * locked by this operation while its doExecute runs. The lock is released afterwards and the
 * result returned.
 */
using TorneLor.utility;
using FidoUniversal.core.operation.async;
using FidoUniversal.core.operation.synchronization;
using FidoUniversal.core.operation.synchronization.server;
using FidoUniversal.domain;
using FidoUniversal.core.device;

using GalviNia.io;
using GalviNia.io.ethernet;


namespace FidoUniversal.core.operation.message
{
	public abstract class ManualSyncronization<D>  : MessageOperation<D>
	{

		public ManualSyncronization(CoreContext context, FidoUniversal.jsLayer.Message message)
			: base(context, message)
		{

		}

		public override bool execute()
		{
			// Cancelling first stops a background sync from working alongside the manual one that
			// is about to take the lock.
			context.syncManager.CancelBackgroundSync();
			context.syncManager.SyncLock(this);

			bool success = base.execute();

			context.syncManager.SyncUnlock(this);

			return success;
		}
	}
}
