/*
 * Synchronizes the locally stored domains with the cloud by name. All local domain names are sent
 * in one comma-separated request. A local domain found remotely takes the remote serial number and
 * ID when the serial differs, and one not found is deleted locally. A failed update or delete
 * makes the result false and sets operationError 3, while the loop carries on.
 */
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.odata;
using System.Linq;
using System;

namespace FidoUniversal.core.operation.synchronization.cloud
{
    public class SyncDomains : SyncCloud<Domain>
    {
        public SyncDomains(CoreContext context) : base(context, true) { }

        protected override bool doSync()
        {
            var mainResult = true;
            var progress = 0;
            listener.onProgress(1, 1, "Sync Domains", progress, null);
            var dbManager = context.mainDatabaseManager;
            var localDomains = dbManager.listDomains(new Domain());
            progress += 10;
            listener.onProgress(1, 1, "Sync Domains", progress, null);
            if (localDomains != null && localDomains.Count > 0)
            {
                // Names are joined with a trailing comma, e.g. A and B give "A,B,".
                var listDomainNames = "";
                foreach (var localDomain in localDomains)
                    listDomainNames += localDomain.DomainName + ",";
                var remoteDomains = context.odataManager.ListDomainsByNames(listDomainNames);
                progress += 10;
                listener.onProgress(1, 1, "Sync Domains", progress, null);
                var progressMax = progress + localDomains.Count;
                foreach (var localDomain in localDomains)
                {
                    // An empty or null remote answer deletes every local domain.
                    var enumerable = remoteDomains;

                    if (enumerable != null && enumerable.Count() > 0)
                    {
                        var filteredDomain = from d in enumerable where d.DomainName == localDomain.DomainName select d;

                        if (filteredDomain != null && filteredDomain.Count() > 0)
                        {
                            var remoteDomain = filteredDomain.First();
                            // Only a changed serial number triggers an update; a matching serial
                            // with a different ID is left as is.
                            if (localDomain.SerialNumber != remoteDomain.SerialNumber)
                            {
                                localDomain.SerialNumber = remoteDomain.SerialNumber;
                                localDomain.DomainID = remoteDomain.DomainID;
                                mainResult &= dbManager.updateItem(localDomain);
                            }
                        }
                        else
                        {
                            mainResult &= dbManager.deleteItem(localDomain);
                        }
                    }
                    else
                    {
                        mainResult &= dbManager.deleteItem(localDomain);
                    }

                    // mainResult stays false once any item has failed, so operationError is set
                    // again on every later item.
                    if (!mainResult)
                        operationError = 3;
                    listener.onProgress(1, 1, "Sync Domains", progress / progressMax, null);
                    progress++;
                }

            }

            // Progress is always reported as 100 at the end, also when there were no local
            // domains.
            listener.onProgress(1, 1, "Sync Domains", 100, null);
            return mainResult;
        }
    }
}
