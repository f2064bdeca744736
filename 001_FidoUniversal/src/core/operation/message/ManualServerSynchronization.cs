/*
 * Runs a sync started by the user against the customer server. After connecting, it synchronizes
 * users, installations, activities and photos, then any measures queued on the current action, all
 * over one Ethernet bridge. Each step runs only if all earlier steps succeeded, so a failure
 * leaves that step's error in message.error. Progress is grouped through a GroupListener raising
 * "onServerSyncProgress", and the base class holds the sync lock for the whole run.
 */
using System;

using FidoUniversal.core.operation.listener;
using FidoUniversal.core.operation.synchronization.server;
using FidoUniversal.domain;
using FidoUniversal.utility;
using GalviNia.io;
using GalviNia.io.ethernet;
using Newtonsoft.Json;
using FidoUniversal.core.operation.simple;
using FidoUniversal.domain.js;
using FidoUniversal.core.operation;

using FidoUniversal.core.device;
using FidoUniversal.jalroza.operation;
using FidoUniversal.jalroza.domain;
using FidoUniversal.webbabel.domain.mask;
using TorneLor.utility;
using Xamarin.Forms;

namespace FidoUniversal.core.operation.message
{
	public class ManualServerSynchronization : ManualSyncronization<Object>
	{

		private GroupListener groupListener;


		public ManualServerSynchronization(CoreContext context, FidoUniversal.jsLayer.Message message)
			: base(context, message)
		{
		}

		protected override bool doExecute(object data)
		{
			bool success = false;
			// The steps open the current domain's database, named by the domain name (not its display name).
			String domain = context.getCurrentDomain()?.DomainName;

			//Post work count
			int stepCount = 4;
			// checkUser gates the four user-level steps, and checkMeasures gates the measure step.
			bool checkUser = true;
			bool checkMeasures = false;
			//Post step Manager
			if (context.isActionMode(8))
			{
				// In action mode 8 the four user-level steps are skipped and only measures can
				// run, so the step count starts at 0.
				stepCount = 0;
				checkUser = false;
			}

			if (context.currentAction.ListMeasuresToSync != null)
			{
				if (context.currentAction.ListMeasuresToSync.Count > 0)
				{
					// For example, normal mode with pending measures gives 4 + 1 = 5 steps, and
					// action mode 8 with measures gives 1. Action mode 8 without measures gives 0
					// steps, and the result rests on the connection alone.
					stepCount = stepCount + 1;
					checkMeasures = true;
				}
			}

			groupListener = new GroupListener(context, stepCount, "onServerSyncProgress");


			// Start connection on customer server
			StartServerConnection startServerConnect = new StartServerConnection(context);
			success = startServerConnect.execute();
			// If the connection fails, false is returned with this error and no step runs.
			message.error = startServerConnect.operationError;

			if (success)
			{
				EthernetBridge serverBridge = startServerConnect.ServerBridge;

				if (success && checkUser)
				{
					//Sync Users
					Logger.debug("START SYNC-USERS");
					groupListener.GlobalStepInfo = "ServerSync.SyncUsers";
					SyncUsers syncUsers = new SyncUsers(context, serverBridge, domain);
					syncUsers.listener = groupListener;
					success = syncUsers.execute();

					message.success = success;
					message.error = syncUsers.operationError;

					Logger.info(success, "SYNC USERS");
				}

				if (success && checkUser)
				{
					//Sync Installation
					Logger.debug("START SYNC-INSTALLATIONS");
					groupListener.GlobalStepInfo = "ServerSync.SyncInstallations";
					SyncInstallations syncInstallations = new SyncInstallations(context, serverBridge, domain);
					syncInstallations.listener = groupListener;
					success = syncInstallations.execute();

					message.success = success;
					message.error = syncInstallations.operationError;

					Logger.info(success, "SYNC INSTALLATIONS");
				}

				if (success && checkUser)
				{
					//Sync Activities
					Logger.debug("START SYNC-ACTIVITIES");
					groupListener.GlobalStepInfo = "ServerSync.SyncActivities";

					//All mask activity
					SyncActivity syncActivities = new SyncActivity(context, serverBridge, domain);
					// All six synchronization types are enabled for the activity step.
					syncActivities.setSyncronizationTypes(true, true, true, true, true, true);
					syncActivities.listener = groupListener;
					success = syncActivities.execute();

					message.success = success;
					message.error = syncActivities.operationError;

					Logger.info(success, "SYNC ACTIVITIES");
				}

				if (success && checkUser)
				{
					//Sync Photos
					Logger.debug("START SYNC-PHOTOS");
					groupListener.GlobalStepInfo = "ServerSync.SyncPhotos";
					// A new CancellationToken can never be cancelled, so the photo sync is not
					// interrupted from here.
					SyncPhoto syncPhotos = new SyncPhoto(context, serverBridge, domain, new System.Threading.CancellationToken());
					syncPhotos.listener = groupListener;
					success = syncPhotos.execute();

					message.success = success;
					message.error = syncPhotos.operationError;

					Logger.info(success, "SYNC PHOTOS");
				}

				if (success && checkMeasures)
				{
					//Sync Measures
					Logger.debug("START SYNC-MEASURES");
					groupListener.GlobalStepInfo = "ServerSync.SyncMeasures";
					SyncMeasure syncMeasure = new SyncMeasure(context, serverBridge, domain);
					// The measures are the current action's list that was counted above.
					syncMeasure.MeasureToSynchronize = context.currentAction.ListMeasuresToSync;
					syncMeasure.listener = groupListener;
					success = syncMeasure.execute();

					message.success = success;
					message.error = syncMeasure.operationError;

					Logger.info(success, "SYNC MEASURES");
				}

				// The bridge is closed after the last step whether or not the steps succeeded.
				serverBridge.close();
			}

			return success;
		}
	}
}
