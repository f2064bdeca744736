/*
 * Runs BackgroundSyncOperation on a long-running task every 30 minutes or on demand, guarded by
 * one shared semaphore so only one holder runs at a time. Other code can take the same lock
 * through SyncLock and SyncUnlock, and a running sync can be asked to stop through its
 * cancellation token.
 */
using FidoUniversal.core.operation.synchronization;
using GalviNia.logger;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FidoUniversal.core
{
    public class BackgroundSyncManager
    {
        private CoreContext context;

        private Logger logger;


        private SemaphoreSlim semaphore;

        private CancellationTokenSource tokenSource;

        public BackgroundSyncManager(CoreContext context)
        {
            this.context = context;
            this.logger = new Logger("BackgroundSync");
            this.semaphore = new SemaphoreSlim(1);
            // Starting in the constructor; because the callback returns true, Xamarin.Forms keeps
            // repeating it.
            Device.StartTimer(new TimeSpan(0, 30, 0), StartBackgroundSync);
        }

        private bool StartBackgroundSync()
        {
            Task.Factory.StartNew(() =>
            {
                Run();
            }, TaskCreationOptions.LongRunning);

            return true;
        }

        private void Run()
        {
            // If a sync or another SyncLock holder is active, this worker blocks here until the
            // semaphore is released.
            SyncLock(this);


            tokenSource = new CancellationTokenSource();

            try
            {
                new BackgroundSyncOperation(context, logger, tokenSource.Token).execute();
            }
            catch (Exception ex)
            {
                logger.exception(ex);
                logger.error("ERROR EXECUTING BACKGROUND SYNC DUE PREVIOUS EXCEPTION");
            }

            // Exceptions from the operation are caught above, so the field is cleared and the
            // semaphore released on every path; once cleared, CancelBackgroundSync does nothing.
            tokenSource = null;


            SyncUnlock(this);

        }

        public void CancelBackgroundSync()
        {
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }
        }

        public void ForcefullyStart()
        {
            StartBackgroundSync();
        }


        public void SyncLock(object source = null)
        {
            logger.info("LOCK - {0} START SEMAPHORE WAIT...", source);
            semaphore.Wait();
            logger.info("LOCK - {0} SEMAPHORE ACQUIRED", source);
        }


        public void SyncUnlock(object source = null)
        {
            semaphore.Release();
            logger.info("LOCK - {0} SEMAPHORE RELEASED", source);
        }
    }
}
