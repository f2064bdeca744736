/*
 * Keeps an in-memory registry of accounts keyed by account ID, with secondary indexes by account
 * type and, for device accounts, by device ID and MAC address. putAccount and removeAccount are
 * the only public writers; both hold the instance lock and keep mapAccounts, the per-type maps in
 * mapSourceAccounts and the device maps in step. The typed getters fetch through getAccount and
 * convert the result to the requested subclass. Nested lock(this) calls from putAccount into
 * removeAccount and the device helpers cannot deadlock, because C# monitors are reentrant for the
 * owning thread.
 */
namespace GalviNia.account
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using TorneLor.utility;
	using GalviNia.logger;

	using HashMap = GalviNia.utility.HashMap<System.Nullable<int>, Account>;

	public class AccountManager
	{
		/// <summary>
		/// Shared by every instance and incremented under a type-wide lock, so the first generated
		/// ID is 1 and no two managers hand out the same value.
		/// </summary>
		private static int ACCOUNTID = 0;

		/// <summary>
		/// Account type to a map of account ID to account; ListGateways reads the entry under the
		/// gateway key.
		/// </summary>
		private readonly SortedMap<int?, HashMap> mapSourceAccounts;

		private readonly SortedMap<int?, Account> mapAccounts;

		private readonly SortedMap<int?, DeviceAccount> mapDevices;

		/// <summary>
		/// Mac address to device ID, read by getDeviceByMacAddress and filled by putDeviceAccount.
		/// </summary>
		private readonly SortedMap<int?, int?> mapMacAddress;

		public AccountManager()
		{
			mapSourceAccounts = new SortedMap<int?, HashMap>();
			mapAccounts = new SortedMap<int?, Account>();
			mapDevices = new SortedMap<int?, DeviceAccount>();
			mapMacAddress = new SortedMap<int?, int?>();
		}

		/// <summary>
		/// Returns a new list copied under the mapSourceAccounts lock, so later registry changes do
		/// not show in it; the list is empty when no gateway map exists yet.
		/// </summary>
		public virtual List<GatewayAccount> ListGateways
		{
			get
			{
				var list = new List<GatewayAccount>();

				lock (mapSourceAccounts)
				{
					var map = mapSourceAccounts[IAccountType.ACCOUNT_GATEWAY];

					if (map != null)
						list.AddRange(map.Values.Cast<GatewayAccount>());
				}

				return list;
			}
		}

		private static int genAccountID()
		{
			lock (typeof (AccountManager))
			{
				return ACCOUNTID = ACCOUNTID + 1;
			}
		}

		public virtual DeviceAccount getDeviceAccount(int? accountID)
		{
			return getAccount<DeviceAccount>(accountID);
		}

		public virtual CommandAccount getCommandAccount(int? accountID)
		{
			return getAccount<CommandAccount>(accountID);
		}

		public virtual GatewayAccount getGatewayAccount(int? accountID)
		{
			return getAccount<GatewayAccount>(accountID);
		}

		public virtual ListenerAccount getListenerAccount(int? accountID)
		{
			return getAccount<ListenerAccount>(accountID);
		}

		public virtual LoggerAccount getLoggerAccount(int? accountID)
		{
			return getAccount<LoggerAccount>(accountID);
		}

		public virtual RetrieverAccount getRetrieverAccount(int? accountID)
		{
			return getAccount<RetrieverAccount>(accountID);
		}

		public virtual Account getAccount(int? accountID)
		{
			Account account = null;

			lock (mapAccounts)
			{
				account = mapAccounts[accountID];
			}

			return account;
		}

		/// <summary>
		/// A conversion that throws is logged and turned into null, so a caller gets null both for
		/// an unknown ID and for an account of a type the conversion rejects.
		/// </summary>
		private A getAccount<A>(int? accountID) where A : Account
		{
			lock (this)
			{
				var account = getAccount(accountID);

				if (account == null)
					return null;

				A result;

				try
				{
					result = (A) Convert.ChangeType(account, typeof (A));
				}
				catch (Exception e)
				{
					LoggingException.exception(e);

					result = null;
				}

				return result;
			}
		}

		public virtual Account putAccount(Account account)
		{
			lock (this)
			{
				if (account == null)
					return null;

				// An account without an ID gets the next value of the shared counter, written back
				// onto the account itself.
				if (account.AccountID == null)
					account.AccountID = genAccountID();

				// The entry stored under the same ID is removed first, so its device index and
				// type-map entries go away even when the new account has a different type; that
				// removed account is what the method returns.
				var previous = removeAccount(account.AccountID);

				// Every store refreshes LastUpdate with local time, including a re-put of an
				// account that did not change.
				account.LastUpdate = DateTime.Now;

				lock (mapAccounts)
				{
					mapAccounts[account.AccountID] = account;
				}

				// Device accounts are indexed by device ID and MAC only when putDeviceAccount
				// finds all three IDs set.
				if (account is DeviceAccount)
					putDeviceAccount((DeviceAccount) account);

				if (account != null)
				{
					lock (mapSourceAccounts)
					{
						var map = mapSourceAccounts[account.AccountType];

						// The per-type map is created on first use; for example, the first gateway
						// stored creates the map under key 4.
						if (map == null)
						{
							map = new HashMap();

							mapSourceAccounts[account.AccountType] = map;
						}

						map[account.AccountID] = account;
					}
				}

				return previous;
			}
		}

		public virtual Account removeAccount(int? accountID)
		{
			lock (this)
			{
				// A null ID returns null without touching any map.
				if (accountID == null)
					return null;

				Account account;

				lock (mapAccounts)
				{
					account = mapAccounts[accountID];

					mapAccounts.Remove(accountID);
				}

				// The device index is cleared before the type map, both while the instance lock is
				// still held.
				if (account is DeviceAccount)
					removeDeviceAccount((DeviceAccount) account);

				if (account != null)
				{
					lock (mapSourceAccounts)
					{
						var map = mapSourceAccounts[account.AccountType];

						if (map != null)
							map.Remove(account.AccountID);
					}
				}

				return account;
			}
		}

		public virtual DeviceAccount getDevice(int? deviceID)
		{
			DeviceAccount deviceAccount = null;

			lock (mapDevices)
			{
				deviceAccount = mapDevices[deviceID];
			}

			return deviceAccount;
		}

		public virtual DeviceAccount getDeviceByMacAddress(int? macAddress)
		{
			int? deviceID;

			lock (mapDevices)
			{
				// Two lookups run here: MAC to device ID under the mapDevices lock, which also
				// guards writes to mapMacAddress, then device ID to account through getDevice.
				deviceID = mapMacAddress[macAddress];
			}

			return getDevice(deviceID);
		}

		private void putDeviceAccount(DeviceAccount account)
		{
			lock (this)
			{
				var deviceID = account.DeviceID;
				var macAddress = account.MacAddress;
				var accountID = account.AccountID;

				// Without a device ID, a MAC or an account ID, the account stays only in
				// mapAccounts and its type map.
				if (deviceID == null || macAddress == null || accountID == null)
					return;

				removeDeviceAccount(account);

				lock (mapDevices)
				{
					mapDevices[deviceID] = account;
					mapMacAddress[macAddress] = deviceID;
				}
			}
		}

		private void removeDeviceAccount(DeviceAccount account)
		{
			lock (this)
			{
				var deviceID = account.DeviceID;

				if (deviceID == null)
					return;

				// Only mapDevices changes here; mapMacAddress entries are written only by
				// putDeviceAccount.
				lock (mapDevices)
				{
					mapDevices.Remove(deviceID);
				}
			}
		}
	}
}
