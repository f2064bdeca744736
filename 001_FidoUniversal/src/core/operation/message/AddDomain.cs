/*
 * Registers a domain entered in the web layer, fills it with the data the app needs and sends back
 * the updated domain list. A demo serial with the name DEMO takes a local shortcut that writes the
 * domain with ID 1 and one test user. Any other domain is added through the cloud, followed by an
 * app configuration sync, a mobile provider sync and a user sync, either from the customer server
 * or, in local mode, from the cloud. A failed sync removes a newly added domain, and any failure
 * turns on login logging.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using FidoUniversal.core.operation.listener;

using FidoUniversal.utility;

using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.db;
using GalviNia.utility;
using FidoUniversal.core.operation.synchronization.cloud;
using GalviNia.io.ethernet;
using FidoUniversal.core.operation.synchronization.server;
using GalviNia.io;
using TorneLor.utility;
using FidoUniversal.webprotection.domain;

namespace FidoUniversal.core.operation.message
{
    public class AddDomain : MessageOperation<JSDomain>
    {
        /// <summary>
        /// Shared by the cloud steps so their progress adds up to one overall count of four,
        /// reported as "onProgress".
        /// </summary>
        private GroupListener groupListener;

        public AddDomain(CoreContext context, FidoUniversal.jsLayer.Message message)
            : base(context, message)
        {
        }

        protected override bool doExecute(JSDomain domain)
        {
            bool success = false;

            int operationLength = 4;
            groupListener = new GroupListener(context, operationLength, "onProgress");

            Domain fidoDomain = FidoJSDomainConverter.parseJSDomain(domain);

            if (fidoDomain.SerialNumber == "DEMO_SERIAL_PLACEHOLDER" && fidoDomain.DomainName == "DEMO")
            {
                success = addFakeDemoDomain(fidoDomain);
            }
            else
            {
                AddDomainCloud addDomainCloud = new AddDomainCloud(context, fidoDomain);
                addDomainCloud.listener = groupListener;
                success = addDomainCloud.execute();
                // message.error is overwritten by every later step, so it ends up holding the
                // error of the last step that ran.
                message.error = addDomainCloud.operationError;
                if (success)
                {
                    int? domainID = addDomainCloud.domain.DomainID;

                    //Sync app configuration job
                    SyncAppConfigurations syncConfigurations = new SyncAppConfigurations(context, domainID, true);
                    syncConfigurations.listener = groupListener;
                    // The configuration sync, the mobile provider sync and the user sync each run
                    // only while all earlier steps have succeeded, and each one rewrites
                    // message.success and message.error.
                    success = syncConfigurations.execute();

                    message.success = success;
                    message.error = syncConfigurations.operationError;

                    Logger.info(success, "SYNC APP CONFIGURATION");

                    if (success)
                    {
                        //Sync app mobile provider job
                        SyncMobileProviders syncMobileProviders = new SyncMobileProviders(context);
                        syncMobileProviders.listener = groupListener;
                        success = syncMobileProviders.execute();

                        message.success = success;
                        message.error = syncMobileProviders.operationError;

                        Logger.info(success, "SYNC MOBILE PROVIDERS");
                    }

                    // Outside local mode users come from the customer server over an Ethernet
                    // bridge that is closed right after SyncUsers. In local mode they come from
                    // the cloud by domain ID.
                    if (success && !context.configuration.LocalMode)
                    {
                        //Start Sync Users
                        Logger.debug("STARTING CONNECTION ON CUSTOMER SERVER..");

                        StartServerConnection startServerConnect = new StartServerConnection(context);
                        success = startServerConnect.execute();

                        message.success = success;
                        message.error = startServerConnect.operationError;


                        if (success)
                        {
                            Logger.debug("CONNECTION ON CUSTOMER SERVER SUCCESS");
                            EthernetBridge serverBridge = startServerConnect.ServerBridge;

                            SyncUsers syncUsers = new SyncUsers(context, serverBridge, addDomainCloud.domain.DomainName);
                            success = syncUsers.execute();

                            message.success = success;
                            message.error = syncUsers.operationError;
                            Logger.info(success, "SYNC USERS");

                            serverBridge.close();
                        }
                    }
                    else if (success)
                    {
                        Logger.debug("LOCAL MODE APPLICATION..");

                        SyncUsersCloud syncUsersCloud = new SyncUsersCloud(context, domainID, addDomainCloud.domain.DomainName);
                        success = syncUsersCloud.execute();

                        message.success = success;
                        message.error = syncUsersCloud.operationError;
                        Logger.info(success, "SYNC USERS CLOUD");
                    }
                    else
                    {
                        // Reached only when the configuration or mobile provider sync failed. It
                        // moves the group progress to its full count of four so the web layer sees
                        // the work as finished.
                        groupListener.onGlobalProgress(operationLength);
                    }

                    // The domain row is deleted only if AddDomainCloud created it; a domain that
                    // already existed is kept.
                    if (!success && !addDomainCloud.DomainAlreadyExist)
                    {
						Logger.error ("ERROR SYNC ON ADDING NEW DOMAIN!! REVERTING DOMAIN ADDING..");
						bool deleteDomain = context.mainDatabaseManager.deleteItem(addDomainCloud.domain);

						Logger.info(deleteDomain, "DELETE DOMAIN ITEM");
					}

                }
                else
                {
                    Logger.error("ADD DOMAIN CLOUD ERROR!");
                    // The cloud add failed, so progress is completed at once and none of the sync
                    // steps run.
                    groupListener.onGlobalProgress(operationLength);
                }
            }

            // The full domain list is pushed in every case, including the demo path and failed
            // adds, so the web layer always refreshes its list.
            JSResult<List<JSDomain>> jsResult = new JSResult<List<JSDomain>>(FidoJSDomainConverter.toJSDomains(context.mainDatabaseManager.listDomains(new Domain())));

            pushData(jsResult);

            if (!success)
            {
                // The true argument marks this as the error path, so details of the failed add can
                // be logged.
                context.configureLoginLogLevel(true);
                Logger.info("LOG ACTIVATED CAUSE ERROR ON ADD DOMAIN");
            }

            return success;
        }

        /// <summary>
        /// Writes the demo domain under ID 1 and seeds the domain's own database with a single
        /// "test" user, with no cloud or server contact.
        /// </summary>
        private bool addFakeDemoDomain(Domain fidoDomain)
        {
            Logger.info("FAKE DEMO DOMAIN ADDING");
            fidoDomain.DomainID = 1;
            fidoDomain.DisplayName = fidoDomain.DomainName;

            // Deleting before inserting lets the demo add be repeated with the same ID.
            context.mainDatabaseManager.deleteItem(fidoDomain);

            fidoDomain.DomainID = 1;

            bool success = context.mainDatabaseManager.insertItem(fidoDomain);

            // Demo progress is reported once at 100 through the operation's own listener, not the
            // group listener.
            listener.onProgress(1, 1, "Checking Serial", 100);
            if (success)
            {
                DomainDatabaseManager dbm = new DomainDatabaseManager(fidoDomain.DomainName, false);

                FidoUser fidoUser = new FidoUser();
                fidoUser.Username = "test";
                fidoUser.Password = "DEMO_PASSWORD_PLACEHOLDER";
                fidoUser.Name = "Test User";

                // The stored password is the output of LoginUser.getMd5 over the domain name,
                // username and plain password, so a login must combine the same three values for
                // it to match.
                String passCodified = FidoUniversal.webprotection.domain.LoginUser.getMd5(new FidoUniversal.webprotection.domain.LoginUser() { Domain = fidoDomain.DomainName, Username = fidoUser.Username, Password = fidoUser.Password });

                fidoUser.Password = passCodified;

                HashMap<String, FidoUser> mapUser = new HashMap<String, FidoUser>();

                mapUser[fidoUser.Username] = fidoUser;

                List<FidoUser> list = dbm.listUsers(null);

                FakeListener faleListener = new FakeListener();
                // storeListUsers gets the new user map and the users already stored, and its
                // progress goes to a FakeListener instead of this operation's listener.
                dbm.storeListUsers(mapUser, list, faleListener);
            }

            // Returns true whatever insertItem returned, so the caller treats the demo domain as
            // added.
            return true;
        }
    }
}
