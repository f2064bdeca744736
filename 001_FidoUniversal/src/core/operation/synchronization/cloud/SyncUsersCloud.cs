/*
 * Makes sure the named domain's database holds a user whose username is the domain name. doSync
 * builds that one user, with the password replaced by LoginUser.getMd5 over domain, username and
 * plain password, all equal to the domain name. It then hands a one-entry map and the current
 * local users to storeListUsers, whose result is returned. Progress goes to a local FakeListener,
 * which hides the operation's listener field inside this method.
 */
using FidoUniversal.core.operation;
using FidoUniversal.db;
using FidoUniversal.domain;
using FidoUniversal.utility;
using FidoUniversal.webprotection.domain;
using GalviNia.utility;
using System.Collections.Generic;

namespace FidoUniversal.core.operation.synchronization.cloud
{
	public class SyncUsersCloud : SyncCloud<FidoUser>
	{

		private int? domainID;
		private string domainName;

		/// <summary>
		/// 
		/// </summary>
		public SyncUsersCloud(CoreContext context, int? domainID, string domainName) : base(context, false)
		{
			this.domainID = domainID;
			this.domainName = domainName;
		}




		/// <summary>
		/// Sync phase.
		/// </summary>
		protected override bool doSync() {
			DomainDatabaseManager domainManager = new DomainDatabaseManager(domainName, false);

			// CREO IL FIDO USER PER IL DOMINIO
			FidoUser user = new FidoUser();
			user.Username = domainName;
			user.Password = domainName;
			user.Name = "Test User";
			string password = LoginUser.getMd5(new LoginUser {
				Domain = domainName,
				Username = user.Username,
				Password = user.Password
			});
			user.Password = password;

			// CREO LA MAPPA DA SINCRONIZZARE
			HashMap<string, FidoUser> listNewUsers = new HashMap<string, FidoUser>();
			// The map is keyed by username, the same key the server-side user sync uses when
			// building its map.
			listNewUsers[user.Username] = user;

			// LEGGO LA LISTA IN LOCALE
			List<FidoUser> listFidoUsers = domainManager.listUsers(null);

			// SINCRONIZZO
			FakeListener listener = new FakeListener();
			bool ret = domainManager.storeListUsers(listNewUsers, listFidoUsers, listener);

			// RESTITUISCO  RISULTATO
			return ret;
		}
	}
}
