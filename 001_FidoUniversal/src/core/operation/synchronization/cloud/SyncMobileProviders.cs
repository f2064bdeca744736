/*
 * Replaces the local mobile provider table with the cloud's list. A null cloud list leaves local
 * data untouched and still returns true. Otherwise all local providers are deleted and each cloud
 * provider is stored. After the first failed store, "ret &&" short-circuits, so the rest are
 * skipped.
 */
using FidoUniversal.core.operation;
using FidoUniversal.core.operation.synchronization;
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.utility;
using System.Collections.Generic;

namespace FidoUniversal.core.operation.synchronization.cloud
{
	public class SyncMobileProviders : SyncCloud<MobileProvider>
	{

		public SyncMobileProviders(CoreContext context) : base (context, true)
		{
		}

		protected override bool doSync()
		{
			bool ret = true;
			int progress = 0;
			listener.onProgress(1, 1, "SyncMobileProviders", (progress));
			List<MobileProvider> list = Cloud.ListMobileProviders();
			progress = 30;
			listener.onProgress(1, 1, "SyncMobileProviders", (progress));
			if (list != null)
			{

				ret = context.mainDatabaseManager.deleteAllMobileProviders();
				progress = 50;
				listener.onProgress(1, 1, "SyncMobileProviders", (progress));

				if (ret)
				{
					foreach (MobileProvider p in list)
					{
						// The cloud's ProviderID is cleared before storing, so the cloud's ID is
						// not carried into the local row.
						p.ProviderID = null;
						ret = ret && context.mainDatabaseManager.storeItem(p);
					}

				}
			}

			progress = 100;

			listener.onProgress(1, 1, "SyncMobileProviders", (progress));
			return ret;
		}
	}
}
