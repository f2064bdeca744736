/*
 * Connects to a sync server over Ethernet and, when the connection is made, synchronizes users and
 * then installations over one bridge before closing it. The message reports success whether or not
 * the connection or either sync step worked.
 */
using System;

using FidoUniversal.core.operation.listener;
using FidoUniversal.core.operation.synchronization.cloud;
using FidoUniversal.core.operation.synchronization.server;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using GalviNia;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.utility;
using GalviNia.message;
using GalviNia.message.id;

namespace FidoUniversal.core.operation.message
{
	public class ActivitySyncronization : MessageOperation<String>
	{
		public ActivitySyncronization(CoreContext context, FidoUniversal.jsLayer.Message message)
			: base(context, message)
		{

		}

		protected override bool doExecute(String data)
		{
            EthernetBridge bridge = connect();

            // With no connection nothing is synchronized and nothing needs closing.
            if (bridge != null)
            {
                // A null domain name is passed to both sync steps.
                SyncUsers syncUsers = new SyncUsers(context, bridge, null);
                bool usersSynced = syncUsers.execute();
                SyncInstallations syncInstallations = new SyncInstallations(context, bridge, null);
                // Installations are synchronized only after users succeed, though the
                // SyncInstallations object is built either way.
                if (usersSynced)
                {
                    syncInstallations.execute();
                }
                bridge.close();
            }
			return true;
		}

        private EthernetBridge connect()
        {
            EthernetIO ethernet = new EthernetIO(new GalviNia.logger.Logger("ActivitySyncronization"));
            
            // The server comes from the FIDO_SYNC_SERVER environment variable, with a fixed
            // fallback when it is unset.
            if (ethernet.connect(System.Environment.GetEnvironmentVariable("FIDO_SYNC_SERVER") ?? "203.0.113.1:40003", 5000))
            {
                return new EthernetBridge(ethernet);
            }
            return null;
        }
	}
}
