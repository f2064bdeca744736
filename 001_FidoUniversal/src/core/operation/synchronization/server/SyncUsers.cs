/*
 * Synchronizes a domain's users with a server over an Ethernet bridge. doSync sends the revision,
 * loads and filters the local users, and encodes them into userList. doSyncronization then sends
 * only userList's checksum as a USER request. If the reply succeeds and verifies, the lists
 * already match and nothing is stored. If it succeeds without verifying, processUsers runs with an
 * empty map. A streaming reply collects the server's users, which go to processUsers. Any other
 * reply fails. processUsers decodes the received users and passes them, with the local list, to
 * storeListUsers. IFidoSynchronizationListener turns database progress into the operation
 * listener's percentages.
 */
using TorneLor.utility;
using FidoUniversal.core;
using FidoUniversal.core.operation.synchronization;
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.webprotection.domain;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.txt;
using System;
using System.Collections.Generic;

namespace FidoUniversal.core.operation.synchronization.server
{

	public class SyncUsers : SyncServer<TxtUser>
	{

		/// <summary>
		/// True from just before the exchange with the server until doSync's finally block, and
		/// exposed through OnProgress.
		/// </summary>
		private bool onProgress;
		private IFidoSynchronizationListener syncListener;
		/// <summary>
		/// Local users read in doSync, kept for processUsers as the existing side of
		/// storeListUsers.
		/// </summary>
		private IList<FidoUser> listFidoUsers;
		/// <summary>
		/// Refreshed with the encoded local users; its Checksum is what the request sends.
		/// </summary>
		private UserList userList;

		/// <summary>
		/// 
		/// </summary>
		public SyncUsers(CoreContext context, EthernetBridge bridge, string domainName = null) : base(context, bridge, domainName)
		{
			syncListener = new IFidoSynchronizationListener(this);
			userList = new UserList();
		}



		/// <summary>
		/// Sync phase.
		/// </summary>
		protected override bool doSync() {
			Logger LOGGER = context.Logger;
			LOGGER.debug("START USER-SYNCRONIZATION OPERATION");
			bool success = true;
			try {
				success = sendRevision();
				if(success) {
					listFidoUsers = GetListUsers();
					IList<TxtUser> list = getListTxtUsers(listFidoUsers);
					userList.refresh(list, true);
					onProgress = true;
					success = doSyncronization(LOGGER);
				}
			} catch(Exception ex) {
				LOGGER.error("EXCEPTION DURING FIDO-USER-SYNCRONIZATION");
				LOGGER.exception(ex);
				success = false;
			} finally {
				// In finally, so the listener reaches 100% even after a failed revision or an
				// exception.
				syncListener.onSynchronizationComplete(success);
				onProgress = false;
			}
			return success;
		}


		private IList<FidoUser> GetListUsers() {
			try {
				// The same list is returned after UserList.filterUsers has been called on it.
				IList<FidoUser> list = currentDS.listUsers(null);;
				UserList.filterUsers(list);
				return list;
			} catch(Exception e) {
				throw e;
			}
		}

		private IList<TxtUser> getListTxtUsers(IList<FidoUser> list) {
			IList<TxtUser> listTxt = new List<TxtUser>();
			if(list != null && list.Count > 0) {
				foreach(FidoUser user in list) {
					// Null entries are skipped, so the encoded list can be shorter than the input.
					if(user != null) {
						TxtUser txtUser = UserList.encodeUser(user, true, true, false);
						listTxt.Add(txtUser);
					}
				}
			}
			return listTxt;
		}


		/// <summary>
		/// Doeses the syncronization.
		/// </summary>
		/// <returns><c>true</c>, if syncronization succeeded, <c>false</c> otherwise.</returns>
		private bool doSyncronization(Logger LOGGER) {
			EthernetBridge bridge = this.serverBridge;


			// STEP 1: SEND CHECKSUM OF LOCAL USERS
			TxtUser txtUser = new TxtUser();
			txtUser.Checksum = userList.Checksum;
			TxtUserPermission txtUserPermission = new TxtUserPermission();
			txtUserPermission.blow();
			List<TxtUserPermission> listTxtPermission = new List<TxtUserPermission>(1);
			listTxtPermission.Add(txtUserPermission);
			txtUser.pushPermissions(listTxtPermission);

			// INVIO RICHIESTA CON GLI UTENTI E RICEZIONE RISPOSTA
			TxtHeader txtRequest = bridge.newTxtRequest(1, txtUser);
			// A null response means the request itself failed.
			TxtHeader txtResponse = putTxtRequest<TxtUser>(txtUser, "USER");


			// CONTROLLO VALIDITA' RISPOSTA
			if(txtResponse == null) {
				LOGGER.error("ERRORS SYNCHRONIZING USERS \"{0}\"!", txtUser);
				syncListener.setProgress(0, 0, false);
				return false;
			}


			// Stays empty unless the response is streaming.
			IMap<string, TxtUser> listUsers = new SortedMap<string, TxtUser>();

			// SECURITY CHECK: VERIFICO CHE CHECKSUM DELLA RICHIESTA E DELLA RISPOSTA COINCIDANO
			if(txtResponse.ResponseSuccess) {

				if(txtResponse.ModifierVerify) {
					LOGGER.info("CHECKSUM MATCH BETWEEN REQUEST \"{0}\" (CRC: {1}) AND RESPONSE \"{2}\" (CRC: {3})", txtRequest, txtRequest.getContent<TxtUser>().Checksum, txtResponse, txtResponse.getContent<TxtUser>().Checksum);
					syncListener.setProgress(0, 0, true);
					return true;
				} else {
					return processUsers(listUsers);
				}
			} else if(txtResponse.ResponseStreaming) {

				// RECUPERO IL TESTO DEL MESSAGGIO
				TxtUser content = txtResponse.getContent<TxtUser>();

				// recupero la lista dei fidouser
				UserStreamingListener listener = new UserStreamingListener(this);
				TxtStreamingBridge<EthernetIO> streamingBridge = new TxtStreamingBridge<EthernetIO>(bridge, bridge.Logger);
				bool success = streamingBridge.takeStreaming<TxtUser>(listener, typeof(TxtUser));
				if(!success) {
					syncListener.setProgress(0, 0, false);
					return false;
				}

				listUsers = listener.listUsers;
				return processUsers(listUsers);
			} else {
				LOGGER.error("RESPONSE MISMATCH ON INSTALLATION \"{0}\"", txtUser);
				syncListener.setProgress(0, 0, false);
				return false;
			}
		}


		private bool processUsers(IMap<string, TxtUser> listUsers) {

			int size = (listUsers != null ? listUsers.Count : 0);
			bool ret = size > 0;
			int position = 0;

			syncListener.setProgress(position++, size, ret);

			FidoUser currentUser = null;
			IMap<string, FidoUser> listNewUsers = new SortedMap<string, FidoUser>();
			if(ret && listUsers != null) {
				foreach(KeyValuePair<string, TxtUser> pair in listUsers) {
					TxtUser user = pair.Value;
					// Users with this exact username are logged and never stored.
					if(user.Username != null && user.Username.Equals("MIVAVAN")) {
						context.Logger.error("RECEIVED MIVAVAN USER. SKIPPED!!");
						continue;
					}

					// Decoded users are keyed by Username, so a later entry with the same name
					// replaces an earlier one.
					FidoUser tmpUser = UserList.decodeUser(user, true);				// decodifico utenti
					listNewUsers[tmpUser.Username] = tmpUser;
				}
			}

			// ret is overwritten here. With an empty map it starts false, but the result is
			// whatever storeListUsers returns.
			ret = currentDS.storeListUsers(listNewUsers, listFidoUsers, syncListener);
			// currentUser is never assigned, so null is always passed.
			syncListener.onSynchronizationUserChanged(currentUser);
			return ret;

		}

		public virtual bool OnProgress {
			get {
				return onProgress;
			}
		}

		/// <summary>
		/// The Class UserStreamingListener.
		/// </summary>
		private class UserStreamingListener : IStreamingListener<TxtUser> {

			private readonly SyncUsers outerInstance;


			internal IMap<string, TxtUser> listUsers = new SortedMap<string, TxtUser>();

			public UserStreamingListener(SyncUsers outerInstance) {
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// Ons the message streaming.
			/// </summary>
			/// <param name="user">the user.</param>
			/// <returns> true if streaming must continue</returns>
			public bool onMessageStreaming(TxtUser user) {
				// A username seen twice ends the stream. The first copy is kept, and streaming
				// stops at that point.
				if(listUsers.ContainsKey(user.Username)) {
					return false;
				}
				listUsers[user.Username] = user;
				return true;
			}

			/// <summary>
			/// Ons the error.
			/// </summary>
			public void onError() {
			}
		}


		private class IFidoSynchronizationListener : IDatabaseProgressListener {

			private SyncUsers source;

			public IFidoSynchronizationListener(SyncUsers source) {
				this.source = source;
			}

			/// <summary>
			/// Sets the progress.
			/// </summary>
			/// <param name="progress">the progress</param>
			/// <param name="total">the maximum progress</param>
			/// <param name="success"></param>
			public void setProgress(int progress, int total, bool success) {
				double p = 0;
				// A total of 0 reports 0% instead of dividing by zero. For example, 3 of 12 gives
				// 25. The success flag does not affect the reported value.
				if(total > 0) {
					p = progress * 100.0 / total;
				}
				source.listener.onProgress(1, 1, "", p);
			}

			public void onSynchronizationComplete(bool success) {
				source.listener.onProgress(1, 1, "", 100.00);
			}

			public void onSynchronizationUserChanged(FidoUser user) {
			}

			public void OnProgress(int progress, int total, bool success) {
				setProgress(progress, total, success);
			}
		}

	}
}
