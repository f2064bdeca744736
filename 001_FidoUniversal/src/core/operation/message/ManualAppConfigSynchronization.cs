/*
 * Handles a manual request to synchronise application configurations. The message payload is not
 * read; doExecute runs SyncAppConfigurations for the current domain ID, passing true, and returns
 * that operation's result.
 */
using TorneLor.utility;
using FidoUniversal.core.operation.listener;
using FidoUniversal.core.operation.synchronization.cloud;
using FidoUniversal.jsLayer;
using System;

namespace FidoUniversal.core.operation.message
{
    public class ManualAppConfigSynchronization : ManualSyncronization<Object>
    {
        private GroupListener groupListener;

        public ManualAppConfigSynchronization(CoreContext context, jsLayer.Message message) : base(context, message)
        {
        }

        protected override bool doExecute(object data)
        {
            // The domain ID may be null and is passed through unchanged.
            int? currentDomainID = context.getCurrentDomainID();
            return new SyncAppConfigurations(context, currentDomainID, true).execute();
        }
    }
}
