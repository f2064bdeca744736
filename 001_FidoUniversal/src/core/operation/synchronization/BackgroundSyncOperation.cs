/*
 * Runs one background synchronization pass: the cloud side first, then the local server side. It
 * checks the shared cancellation token between stages and logs each stage's outcome. The cloud
 * pass needs the OData server to answer and the Wi-Fi preference to allow it; it syncs general
 * data and then loops over every stored domain. The server pass opens a bridge through
 * StartServerConnection and runs users, installations, activities and photos in that order on that
 * bridge, stopping at the first failure, then closes it.
 */
using System.Collections.Generic;
using FidoUniversal.core.operation.synchronization.cloud;
using FidoUniversal.domain;
using GalviNia.io.ethernet;
using TorneLor.utility;
using FidoUniversal.core.operation.synchronization.server;
using GalviNia.logger;

namespace FidoUniversal.core.operation.synchronization
{
	/// <summary>
	/// Background syncronization main operation, everything (Cloud and Server) is executed from here
	/// </summary>

	public class BackgroundSyncOperation : BaseOperation
	{
		private GalviNia.logger.Logger logger;
		private System.Threading.CancellationToken cancellationToken;

		public BackgroundSyncOperation (CoreContext context, GalviNia.logger.Logger logger, System.Threading.CancellationToken cancellationToken) : base (context)
		{
			this.logger = logger;
			this.cancellationToken = cancellationToken;
		}

		/// <summary>
		/// Returns true on every path, even when a stage fails or is cancelled; stage results reach
		/// only the log.
		/// </summary>
		public override bool execute ()
		{
			if (isCancelled ()) {
				return true;
			}

			bool success = syncCloud ();
			logger.info (success, "SYNCHRONIZE CLOUD DATA");

			if (isCancelled ()) {
				return true;
			}

			success = syncServer ();
			logger.info (success, "SYNCHRONIZE SERVER DATA");


			return true;
		}

		/// <summary>
		/// Returns false when the server is unreachable or the Wi-Fi rule blocks syncing, but true
		/// when cancellation is seen before any work starts. With several domains, the result is
		/// that of the last domain attempted.
		/// </summary>
		private bool syncCloud ()
		{
			// reachability check from here, because SyncMobileProviders operation does not use odataManager
			bool cloudServerIsReachable = context.odataManager.IsServerReachable();
			if (cloudServerIsReachable == false) {
				logger.info ("CLOUD SERVER NOT REACHABLE");
				return cloudServerIsReachable;
			}


			// check wifi connection
			if (CanSyncronize (true) == false) {
				return false;
			}

			if (isCancelled ()) {
				return true;
			}

			// FIRST: this because this data are necessary to subsequent operation (like processing guest appointments)
			bool success = syncCloudGeneral ();
			logger.info (success, "SYNCHRONIZE GENERAL CLOUD INFORMATIONS");

			if (success && !isCancelled ()) {

				List<Domain> domains = context.mainDatabaseManager.listDomains (new Domain ());
				if (domains != null && domains.Count > 0) {
					foreach (Domain domain in domains) {

						logger.info ("START SYNC DOMAIN {0}", domain.DomainName);
						success = syncCloudDomain (domain);
						logger.info (success, "SYNCHRONIZE DOMAIN {0} CLOUD INFORMATIONS", domain.DomainName);
						// A failed domain ends the loop only if cancellation is also requested; a
						// failure alone moves on to the next domain.
						if (!success && isCancelled ()) {
							logger.info ("SYNC CLOUD DOMAIN TERMINATED");
							break;
						}
					}
				}
			}
			return success;
		}

		// sync data NOT RELATED to a domain
		private bool syncCloudGeneral ()
		{
			bool success = true;

			if (success && !isCancelled ()) {
				success = new SyncMobileProviders (context).execute ();
			}


			if (success && !isCancelled ()) {
				// Called with -1 here, in the domain-independent stage, and with the real domain
				// ID in syncCloudDomain.
				success = new SyncFirmware (context, -1).execute ();
			}

			return success;
		}

		// sync data relate with indicated DOMAIN
		private bool syncCloudDomain (Domain domain)
		{
			bool success = true;

			// Reads DomainID through .Value, so the domain listing must return domains whose ID is
			// set.
			int domainID = domain.DomainID.Value;

			if (success && !isCancelled ()) {
				bool isCurrentDomain = context.isCurrentDomain (domainID);
				success = new SyncAppConfigurations (context, domainID, isCurrentDomain).execute ();
			}

			if (success && !isCancelled ()) {
				// Firmware for the domain is fetched only if its app configuration step succeeded.
				success = new SyncFirmware (context, domainID).execute ();
			}

			return success;
		}



		private bool syncServer ()
		{
			if (CanSyncronize (false) == false) {
				return false;
			}
			bool success = true;

			// setup server connection
			StartServerConnection startOp = new StartServerConnection (context);
			success = startOp.execute ();
			if (success) {
				// The bridge exists only after startOp.execute succeeds. It is closed after the
				// steps end, whether they all succeeded or one stopped the chain.
				EthernetBridge serverBridge = startOp.ServerBridge;
				// Start USER syncronization and transfer photos related only to new users
				
				if (success && !isCancelled ()) {
					Logger.debug("START SYNC-USERS");
					success = new SyncUsers(context, serverBridge).execute();
					Logger.info(success, "SYNC USERS");
				}

				if (success && !isCancelled ()) {
					Logger.debug("START SYNC-INSTALLATIONS");
					success = new SyncInstallations(context, serverBridge).execute();
					Logger.info(success, "SYNC INSTALLATIONS");
				}

				// Start ACTIVITY syncronization and transfer later user photos
				if (success && !isCancelled ()) {
					Logger.debug("START SYNC-ACTIVITIES");
					SyncActivity syncActivity = new SyncActivity(context, serverBridge);
					syncActivity.setSyncronizationTypes (true, true, true, true, true, true);

					success = syncActivity.execute();
					Logger.info(success, "SYNC ACTIVITIES");
				}

				if (success && !isCancelled ()) {
					Logger.debug("START SYNC-PHOTOS");
					// Only the photo step receives the cancellation token, so it can stop between
					// individual photos.
					success = new SyncPhoto(context, serverBridge, null, cancellationToken ).execute();
					Logger.info(success, "SYNC PHOTOS");
				}

				// close server connection
				serverBridge.close ();
			}

			return success;
		}



		/// <summary>
		/// Cloud and server each have their own Wi-Fi-only preference, off by default, and local
		/// mode blocks only the server. Example: with Sync.Server.WiFiOnly true on a cellular link,
		/// syncServer returns false before any connection is opened.
		/// </summary>
		private bool CanSyncronize(bool cloud) {
			
			// preferences, wifi only connection?
			string key = cloud ? "Sync.Cloud.WiFiOnly" : "Sync.Server.WiFiOnly";
			if (context.configuration.GetBooleanValue (key, false)) {
				if (!XamDeviceManager.Instance.IsWiFiConnected ()) {
					logger.info("CELLULAR CONNECTION SYNC DISABLED.");
					return false;
				}
			}

			if (!cloud && context.configuration.LocalMode) {
				logger.info("BACKGROUND SYNC DISABLED IN LOCAL MODE.");
				return false;
			}


			return true;
		}

		private bool isCancelled ()
		{
			// Logs every time cancellation is seen, so one cancelled pass can log this message
			// several times.
			bool cancelled = cancellationToken.IsCancellationRequested;
			if (cancelled) {
				logger.info ("BACKGROUND SYNC CANCELLED");
			}
			return cancelled;
		}
	}
}
