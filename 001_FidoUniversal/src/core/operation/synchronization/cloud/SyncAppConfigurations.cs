/*
 * Makes the local app configurations of one domain mirror the cloud's, matching entries by
 * ConfigurationKey. doSync loads both lists, syncConfigurations sorts them into deletions, inserts
 * and updates, and they are applied in that order. When every write succeeds and
 * updateCurrentConfiguration is set, the stored rows are reloaded into context.configuration.
 * Progress reaches 30 after the planning steps, then climbs with each write.
 */
using FidoUniversal.core.operation;
using FidoUniversal.core.operation.synchronization;
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FidoUniversal.core.operation.synchronization.cloud
{
	public class SyncAppConfigurations : SyncCloud<AppConfiguration>
	{
		private int? domainID;
		/// <summary>
		/// When true, a fully successful sync also refreshes the live configuration in the context.
		/// </summary>
		private bool updateCurrentConfiguration;

		public SyncAppConfigurations(CoreContext context, int? domainID, bool updateCurrentConfiguration) : base(context, true)
		{
			this.domainID = domainID;
			this.updateCurrentConfiguration = updateCurrentConfiguration;
		}

		protected internal override string getRevisionResourceName() {
			// Revision name is kept per domain. For a null domainID the concatenation appends "."
			// followed by an empty string.
			return base.getRevisionResourceName() + "." + domainID;
		}

		protected override bool doSync() {
			bool ret = true;
			int progress = 0;
			listener.onProgress(1, 1, "Sync App Configurations", (progress));

			FidoDatabaseManager dbManager = context.mainDatabaseManager;

			// LIST ALL APP CONFIGURATIONS IN DATABASE
			List<AppConfiguration> listDBConfigurations = dbManager.listAppConfigurations(new AppConfiguration { DomainID = domainID });
			Logger.debug("FIND {0} CONFIGURATIONS IN DATABASE", listDBConfigurations?.Count ?? 0);
			progress += 10;
			listener.onProgress(1, 1, "Sync App Configurations", (progress));

			// LIST ALL APP CONFIGURATIONS IN CLOUD
			List<AppConfiguration> listCloudConfigurations = Cloud.ListAppConfigurationsByDomain(domainID);
			Logger.debug("FIND {0} CONFIGURATIONS IN CLOUD", listCloudConfigurations?.Count ?? 0);
			progress += 10;
			listener.onProgress(1, 1, "Sync App Configurations", (progress));

			List<AppConfiguration> localDelete = new List<AppConfiguration>();
			List<AppConfiguration> remoteInsert = new List<AppConfiguration>();
			List<AppConfiguration> localUpdate = new List<AppConfiguration>();

			// DECIDE SYNC OPERATIONS
			syncConfigurations(listDBConfigurations, listCloudConfigurations, localDelete, remoteInsert, localUpdate);
			Logger.debug("SYNC: {0} TO DELETE, {1} TO INSERT, {2} TO UPDATE", localDelete.Count, remoteInsert.Count, localUpdate.Count);
			progress += 10;
			listener.onProgress(1, 1, "Sync App Configurations", (progress));
			// max is at least 30, so the divisions below never divide by zero. Example: 2 deletes,
			// 1 insert and 3 updates give max 36, so the first write reports 30*100/36 ≈ 83.3 and
			// the last 35*100/36 ≈ 97.2, before the final 100.
			int max = progress + localDelete.Count + remoteInsert.Count + localUpdate.Count;
			foreach(AppConfiguration configuration in localDelete) {
				// The call comes before "&& ret" so every item is still written after an earlier
				// failure, while ret remembers that some write failed.
				ret = dbManager.deleteItem(configuration) && ret;
				listener.onProgress(1, 1, "Sync App Configurations", (progress * 100.0 / max));
				progress++;
			}
			foreach(AppConfiguration configuration in remoteInsert) {
				ret = dbManager.insertItem(configuration) && ret;
				listener.onProgress(1, 1, "Sync App Configurations", (progress * 100.0 / max));
				progress++;
			}
			foreach(AppConfiguration configuration in localUpdate) {
				ret = dbManager.updateItem(configuration) && ret;
				listener.onProgress(1, 1, "Sync App Configurations", (progress * 100.0 / max));
				progress++;
			}


			listener.onProgress(1, 1, "Sync App Configurations", (100));
			if(ret && updateCurrentConfiguration) {
				// Reloaded from the database so the context sees the rows as actually stored after
				// the writes.
				listDBConfigurations = dbManager.listAppConfigurations(new AppConfiguration { DomainID = domainID });
				context.configuration.Populate(listDBConfigurations);
			}

			return ret;
		}

		/// <summary>
		/// A local entry whose key matches a remote one takes that remote entry's value, type and
		/// application ID, with the timestamp set to now. It is queued for update and the remote
		/// entry is removed from listRemote. A local entry with no match is queued for deletion.
		/// Whatever is left in listRemote becomes an insert. listRemote is the caller's list and is
		/// changed here. If two remote entries share a key, only the first is matched and the other
		/// is inserted. A second local entry with the same key is deleted.
		/// </summary>
		private void syncConfigurations(List<AppConfiguration> listLocal, List<AppConfiguration> listRemote, List<AppConfiguration> localDelete, List<AppConfiguration> remoteInsert, List<AppConfiguration> localUpdate) {
			if(listLocal != null && listLocal.Count > 0) {
				foreach(var localConfiguration in listLocal) {
					if(listRemote != null && listRemote.Count > 0) {
						var list = from ac in listRemote
								   where ac.ConfigurationKey == localConfiguration.ConfigurationKey
								   select ac;
						// Count() and First() evaluate the query before the Remove below, so
						// removing from listRemote does not disturb them.
						if(list != null && list.Count() > 0) {
							var remoteConfiguration = list.First();
							localConfiguration.ConfigurationValue = remoteConfiguration.ConfigurationValue;
							localConfiguration.ConfigurationType = remoteConfiguration.ConfigurationType;
							localConfiguration.LastModifiedDatetime = DateTime.Now;
							localConfiguration.ApplicationID = remoteConfiguration.ApplicationID;
							localUpdate.Add(localConfiguration);
							listRemote.Remove(remoteConfiguration);
						} else {
							localDelete.Add(localConfiguration);
						}
					} else {
						localDelete.Add(localConfiguration);
					}
				}
			}

			if(listRemote != null && listRemote.Count > 0) {
				foreach(var remoteConfiguration in listRemote) {
					// The cloud's ConfigurationID is cleared so the row is inserted without it.
					remoteConfiguration.ConfigurationID = null;
					remoteInsert.Add(remoteConfiguration);
				}
			}
		}
	}
}
