/*
 * Base for cloud synchronization steps keyed by the resource type I. execute compares the locally
 * stored revision of the resource with the remote one. It calls doSync only when the remote
 * revision is newer, when no remote revision exists, or when the check is disabled. After a
 * successful sync the local revision takes the remote timestamp and is stored. Errors set
 * operationError, and the listener's onComplete runs in every case.
 */
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.odata;
using System;

namespace FidoUniversal.core.operation.synchronization.cloud
{
    public abstract class SyncCloud<I> : BaseOperation
    {
        public SyncCloud(CoreContext context, bool checkRevision = true) : base(context) { this.checkRevision = checkRevision; }

        protected abstract bool doSync();

        private bool checkRevision;

        /// <summary>
        /// The resource name defaults to the simple name of I; subclasses may override it.
        /// </summary>
        protected virtual internal string getRevisionResourceName()
        {
            return typeof(I).Name;
        }

        public override bool execute()
        {
            var executionResult = false;
            try
            {
                var checkPassed = true;
                Revision localRevision = null;
                Revision remoteRevision = null;
                if (checkRevision)
                {
                    var resourceName = getRevisionResourceName();
                    localRevision = context.mainDatabaseManager.getRevision(resourceName);
                    // A missing local revision is replaced by an unsaved one, so the comparison
                    // uses its default LastModifiedDatetime.
                    if (localRevision == null)
                        localRevision = new Revision() { ResourceName = resourceName };
                    remoteRevision = Cloud.GetRemoteRevision(resourceName);


                    checkPassed = remoteRevision != null ? (localRevision.LastModifiedDatetime < remoteRevision.LastModifiedDatetime) : true;
                }
                if (checkPassed)
                {
                    executionResult = doSync();
                    if (executionResult && checkRevision && remoteRevision != null)
                    {
                        localRevision.LastModifiedDatetime = remoteRevision.LastModifiedDatetime;
                        executionResult = context.mainDatabaseManager.storeItem(localRevision);
                        // Codes used here: 3 when storing the revision fails, 5 when doSync fails
                        // without setting its own error, and 1 on an exception.
                        if (!executionResult)
                            operationError = 3;
                    }
                    else if (!executionResult && operationError == 0)
                    {
                        operationError = 5;
                    }
                }
                else
                {
                    // Already up to date: nothing to fetch, and the callers go on.
                    executionResult = true;
                }
            }
            catch (Exception e)
            {
                context.Logger.error("EXCEPTION OCCURRED IN SYNC-CLOUD OPERATION {0}", this);
                context.Logger.exception(e);
                operationError = 1;
            }
            finally
            {
                listener.onComplete();
            }
            return executionResult;
        }

        protected internal odata.ODataManager Cloud
        {
            get { return context.odataManager; }
        }
    }
}
