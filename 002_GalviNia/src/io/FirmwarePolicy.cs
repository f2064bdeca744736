/*
 * Loads numbered firmware cases from a properties file and matches connecting devices against them
 * to decide whether to push a firmware image or configuration messages. execute reads Case1, Case2
 * and onward until the first case without a ListDeviceID key, then swaps the result into a locked
 * shared list. getFirmware and getConfigurations copy that list under the same lock and walk it in
 * order, so the first matching case wins. Each FirmwareCase formats its keys with its number,
 * reads values through the shared FilePropertiesExt, and builds BinFirmware or BinHeader messages
 * through the caller's MessageBridge.
 */
namespace GalviNia.io
{
	using Logger = GalviNia.logger.Logger;
	using DeviceAccount = GalviNia.account.DeviceAccount;
	using BinFirmware = GalviNia.message.bin.BinFirmware;
	using BinFirmwareAddress = GalviNia.message.bin.BinFirmwareAddress;
	using BinHeader = GalviNia.message.bin.BinHeader;
	using BinContactServer = GalviNia.message.bin.BinContactServer;
	using BinDeviceConfiguration = GalviNia.message.bin.BinDeviceConfiguration;
	using BinExitMessage = GalviNia.message.bin.BinExitMessage;
	using ContactServer = GalviNia.message.common.ContactServer;
	using DeviceConfiguration = GalviNia.message.common.DeviceConfiguration;
	using IModifier = GalviNia.message.id.IModifier;
	using EthernetIO = GalviNia.io.ethernet.EthernetIO;
	using FilePropertiesExt = GalviNia.utility.FilePropertiesExt;
	using ServiceContext = GalviNia.service.ServiceContext;
	using System;
	using System.Collections.Generic;


	public class FirmwarePolicy : FilePropertiesExt
	{

		internal const int BYTES_PER_MESSAGE = 512;

		/// <summary>
		/// 1024 * 512 = 524288. Unlike the two constants around it, this is a mutable static field.
		/// </summary>
		internal static int MAX_BYTES = 1024 * 512;

		internal const int MAX_CHECKSUM = 0xFF;

		/// <summary>
		/// Shared case list. execute replaces its contents as a whole, and readers only take copies
		/// under a lock on this same object. It must stay a List&lt;FirmwareCase&gt;, because both
		/// execute and the readers cast it to that type.
		/// </summary>
		private readonly IList<FirmwareCase> listCases;

		public FirmwarePolicy(FileIO input) : base(input, true)
		{
			listCases = new List<FirmwarePolicy.FirmwareCase>();
		}

		public override bool execute()
		{
			// The base execute runs before the cases are scanned, and its result is what this
			// method returns, whatever the scan finds.
			bool ret = base.execute();

			// This local list shadows the field and is filled outside the lock, so concurrent
			// readers keep seeing the previous cases until the swap below.
			IList<FirmwareCase> listCases = new List<FirmwareCase>();
			int itemnum = 1;
			bool end = false;
			while (!end)
			{
				// Numbering starts at 1 and stops at the first gap: with Case1, Case2 and Case4
				// defined, only the first two are loaded.
				FirmwareCase fc = new FirmwareCase(this, itemnum, this);
				if (!fc.existCase())
				{
					end = true;
				}
				else
				{
					listCases.Add(fc);
					itemnum++;
				}
			}

			// Clear and refill happen under one lock, the same one getFirmware and
			// getConfigurations take to copy the list, so they never see it half-filled.
			lock (this.listCases)
			{
				this.listCases.Clear();
				((List<FirmwareCase>)this.listCases).AddRange(listCases);
			}
			return ret;
		}

		/// <summary>
		/// One numbered case. Every key it reads is its format with %d or %s replaced by the case
		/// number, looked up in the policy's properties.
		/// </summary>
		private class FirmwareCase
		{
			private readonly FirmwarePolicy outerInstance;

			internal readonly int? key;

			internal readonly FilePropertiesExt properties;

			internal FirmwareCase(FirmwarePolicy outerInstance, int? key, FilePropertiesExt properties)
			{
				this.outerInstance = outerInstance;
				this.key = key;
				this.properties = properties;
			}

			public virtual bool EnableSinglePages
			{
				get
				{
					return getBooleanKey("Case%d.EnableSinglePages", false);
				}
			}

			public virtual bool EnableBootloaderPass
			{
				get
				{
					return getBooleanKey("Case%d.EnableBootloaderPass", false);
				}
			}

			internal virtual List<BinFirmwareAddress> ListAddresses
			{
				get
				{
					string firmwarefile = getStringKey("Case%d.Firmware", null);
					if (firmwarefile == null)
					{
						return null;
					}
					// The firmware name is resolved in the Extra folder under the service context
					// path, and a null result there makes this property null.
					TorneLor.io.AFile atfile = FileSystem.getFullname(ServiceContext.ContextPath, "Extra", firmwarefile);
					if (atfile == null)
					{
						return null;
					}
					FileIO fio = FileSystem.Instance.get(atfile);
					// Each read of this property re-parses the hex file using this case's
					// single-page and bootloader flags, which is why matchFirmware reads it only
					// once, into a local.
					HexReader reader = new HexReader(fio, EnableSinglePages, EnableBootloaderPass);
					reader.execute();
					List<BinFirmwareAddress> result = reader.ListAddresses;
					fio.dispose();
					return result;
				}
			}

			/// <summary>
			/// Converts printf-style %d and %s to {0} before formatting: with key 3,
			/// "Case%d.Firmware" becomes "Case3.Firmware". Without parameters the format comes back
			/// untouched, placeholders included.
			/// </summary>
			internal virtual string getKey(string format, params object[] parameters)
			{
				if (parameters != null && parameters.Length > 0)
				{
					format = string.Format(format.Replace("%d", "{0}").Replace("%s", "{0}"), parameters);
				}
				return format;
			}

			internal virtual bool existKey(string format)
			{
				string key = getKey(format, new object[] { this.key });
				return properties.existKey(key);
			}

			internal virtual bool isInKey(string format, int? value)
			{
				string key = getKey(format, new object[] { this.key });
				// An absent list key matches a null device value. Any other combination, including
				// an absent key with a non-null value, is decided by the properties' isInKey on
				// the value as text.
				bool result = value == null && !properties.existKey(key);
				if (!result)
				{
					result = properties.isInKey(key, Convert.ToString(value), false);
				}
				return result;
			}

			internal virtual bool getBooleanKey(string format, bool defaultvalue)
			{
				string key = getKey(format, new object[] { this.key });
				return properties.getBooleanKey(key, defaultvalue);
			}

			internal virtual int getIntegerKey(string format, int defaultvalue)
			{
				string key = getKey(format, new object[] { this.key });
				return properties.getIntegerKey(key, defaultvalue);
			}

			internal virtual string getStringKey(string format, string defaultvalue)
			{
				string key = getKey(format, new object[] { this.key });
				return properties.getStringKey(key, defaultvalue);
			}

			public virtual bool existFirmware()
			{
				// A firmware case needs both the file name key and the target version key; if
				// either is missing, no firmware is offered.
				return true && existKey("Case%d.Firmware") && existKey("Case%d.FirmwareVersion");
			}

			public virtual bool existCase()
			{
				// A case counts as present only if its ListDeviceID key exists, which is also what
				// ends the scan in execute.
				return existKey("Case%d.ListDeviceID");
			}

			public virtual BinFirmware matchFirmware(DeviceAccount device)
			{
				if (!existFirmware())
				{
					return null;
				}

				bool match = false;
				// Device ID, MAC address and current firmware version must all pass their list
				// checks.
				if (isInKey("Case%d.ListDeviceID", device.DeviceID) && isInKey("Case%d.ListMacAddresses", device.MacAddress) && isInKey("Case%d.ListFirmwareVersions", device.FirmwareVersion))
				{
					match = true;
				}
				// A device with an unknown or non-positive current version never gets firmware.
				if (!match || device.FirmwareVersion == null || device.FirmwareVersion <= 0)
				{
					return null;
				}

				bool downgrade = getBooleanKey("Case%d.Downgrade", false);

				// Version rule traced for a device on 500. Without Downgrade, 510 proceeds while
				// 500 or 490 return null. With Downgrade, 490 and even 510 proceed, and only an
				// equal 500 returns null. Without Downgrade, the -1 default never exceeds a
				// positive device version.
				int firmwareVersion = getIntegerKey("Case%d.FirmwareVersion", -1);
				if (firmwareVersion <= device.FirmwareVersion && !downgrade)
				{
					return null;
				}
				else if (firmwareVersion == device.FirmwareVersion && downgrade)
				{
					return null;
				}

				List<BinFirmwareAddress> listAddresses = ListAddresses;
				// An unreadable or empty image also cancels the offer, so BinFirmware is only
				// built with at least one address.
				if (listAddresses == null || listAddresses.Count == 0)
				{
					return null;
				}
				BinFirmware result = new BinFirmware();
				result.ListAddresses = listAddresses;
				result.FirmwareVersion = firmwareVersion;
				return result;
			}

			/// <summary>
			/// Applies the same three list checks as matchFirmware but needs no firmware keys.
			/// Contact and device configuration headers come first, and the exit message, if any,
			/// comes last.
			/// </summary>
			public virtual IList<BinHeader> matchConfigurations<C>(DeviceAccount device, MessageBridge<C> bridge) where C : ChannelIO
			{
				bool match = false;
				if (isInKey("Case%d.ListDeviceID", device.DeviceID) && isInKey("Case%d.ListMacAddresses", device.MacAddress) && isInKey("Case%d.ListFirmwareVersions", device.FirmwareVersion))
				{
					match = true;
				}
				if (!match)
				{
					return null;
				}

				IList<BinHeader> binConfigurations = new List<BinHeader>();

				IList<BinHeader> binContactConfigurations = getContactConfigurations(device, bridge);
				if (binContactConfigurations != null)
				{
					((List<BinHeader>)binConfigurations).AddRange(binContactConfigurations);
				}

				BinHeader binExitMessage = getExitMessage(device, bridge);
				if (binExitMessage != null)
				{
					binConfigurations.Add(binExitMessage);
				}

				// An empty list is reported as null, which getFirmware and getConfigurations treat
				// as no configuration.
				if (binConfigurations.Count != 0)
				{
					return binConfigurations;
				}
				return null;
			}

			/// <summary>
			/// Builds up to two SET headers: a DeviceConfiguration from the contact, GSM, private
			/// and public blocks, and a ContactServer from the contact block. Each block creates
			/// dconfig on first need, so later blocks add to or overwrite what earlier ones set.
			/// </summary>
			internal virtual IList<BinHeader> getContactConfigurations<C>(DeviceAccount device, MessageBridge<C> bridge) where C : ChannelIO
			{
				Logger logger = bridge.Logger;
				DeviceConfiguration dconfig = null;
				ContactServer server = null;
				/////////////////////////////////////////////////////////
				// DEVICE CONFIGURATION MESSAGE
				/////////////////////////////////////////////////////////
				string contactServers;
				// Contact settings need both ContactActive and a ContactServers value.
				if (getBooleanKey("Case%d.ContactActive", false) && (contactServers = getStringKey("Case%d.ContactServers", null)) != null)
				{
					string apnHostname = getStringKey("Case%d.ContactApnHostname", null);
					string apnUsername = getStringKey("Case%d.ContactApnUsername", null);
					string apnPassword = getStringKey("Case%d.ContactApnPassword", null);
					if (server == null)
					{
						server = new ContactServer();
					}
					server.ContactDateTime = null;
					server.PublicAddress = contactServers;
					// A null device version fails this lifted comparison and takes the
					// older-firmware path. From 511 up, the APN goes in the ContactServer message;
					// below 511 it goes in the public fields of the device configuration, with
					// PublicServers left blank.
					if (device.FirmwareVersion >= 511)
					{
						logger.debug("CONFIGURING CONTACT-SERVER APN FIELDS DUE FIRMWARE MORE THAN 511 REVISION FOUND");
						server.ApnHostname = (apnHostname == null ? "" : apnHostname);
						server.ApnUsername = (apnUsername == null ? "" : apnUsername);
						server.ApnPassword = (apnPassword == null ? "" : apnPassword);
					}
					else
					{
						logger.debug("CONFIGURING PUBLIC APN FIELDS IN DEVICE-CONFIGURATIONS DUE FIRMWARE LESS THAN 511 REVISION FOUND");
						if (dconfig == null)
						{
							dconfig = new DeviceConfiguration();
						}
						dconfig.PublicServers = "";
						dconfig.PublicApnAddress = (apnHostname == null ? "" : apnHostname);
						dconfig.PublicApnUsername = (apnUsername == null ? "" : apnUsername);
						dconfig.PublicApnPassword = (apnPassword == null ? "" : apnPassword);
					}
				}
				/////////////////////////////////////////////////////////
				if (getBooleanKey("Case%s.GsmActive", false))
				{
					string gsmPhones = getStringKey("Case%d.GsmPhones", null);
					if (dconfig == null)
					{
						dconfig = new DeviceConfiguration();
					}
					// Unlike the server and APN fields, a missing GsmPhones value is stored as
					// null rather than an empty string.
					dconfig.GsmPhones = gsmPhones;
				}
				/////////////////////////////////////////////////////////
				if (getBooleanKey("Case%d.PrivateActive", false))
				{
					string privateServers = getStringKey("Case%d.PrivateServers", null);
					string privateApnHostname = getStringKey("Case%d.PrivateApnHostname", null);
					string privateApnUsername = getStringKey("Case%d.PrivateApnUsername", null);
					string privateApnPassword = getStringKey("Case%d.PrivateApnPassword", null);
					if (dconfig == null)
					{
						dconfig = new DeviceConfiguration();
					}
					dconfig.PrivateServers = privateServers == null ? "" : privateServers;
					dconfig.PrivateApnAddress = privateApnHostname == null ? "" : privateApnHostname;
					dconfig.PrivateApnUsername = privateApnUsername == null ? "" : privateApnUsername;
					dconfig.PrivateApnPassword = privateApnPassword == null ? "" : privateApnPassword;
				}
				/////////////////////////////////////////////////////////
				if (getBooleanKey("Case%d.PublicActive", false))
				{
					// Public settings are skipped when a contact server was built for firmware
					// below 511, so the contact APN already written into the public fields is
					// kept.
					if (server == null || device.FirmwareVersion >= 511)
					{
						string publicServers = getStringKey("Case%d.PublicServers", null);
						string publicApnHostname = getStringKey("Case%d.PublicApnHostname", null);
						string publicApnUsername = getStringKey("Case%d.PublicApnUsername", null);
						string publicApnPassword = getStringKey("Case%d.PublicApnPassword", null);
						if (dconfig == null)
						{
							dconfig = new DeviceConfiguration();
						}
						dconfig.PublicServers = publicServers == null ? "" : publicServers;
						dconfig.PublicApnAddress = publicApnHostname == null ? "" : publicApnHostname;
						dconfig.PublicApnUsername = publicApnUsername == null ? "" : publicApnUsername;
						dconfig.PublicApnPassword = publicApnPassword == null ? "" : publicApnPassword;
					}
					else
					{
						logger.error("IGNORING PUBLIC APN CONFIGURATION DUE FIRMWARE LESS THAN 511 REVISION DETECTED!");
					}
				}
				if (dconfig == null && server == null)
				{
					return null;
				}
				// When both the private and public servers are blank, only the device
				// configuration is cancelled; a ContactServer built above is still sent. The next
				// check cancels it the same way when both APN addresses are blank.
				if (dconfig != null && dconfig.PrivateServer1 != null && dconfig.PrivateServer1.Length == 0 && dconfig.PublicServer1 != null && dconfig.PublicServer1.Length == 0)
				{
					logger.error("WRONG CONFIGURATION DUE TRYING SETTING BLANK PRIVATE & PUBLIC SERVERS!");
					logger.error("WRONG CONFIGURATION DUE TRYING SETTING BLANK PRIVATE & PUBLIC SERVERS!");
					logger.error("WRONG CONFIGURATION DUE TRYING SETTING BLANK PRIVATE & PUBLIC SERVERS!");
					logger.error("DEVICE-CONFIGURATION CANCELLED DUE PREVIOUS ERRORS.");
					dconfig = null;
				}
				if (dconfig != null && dconfig.PrivateApnAddress != null && dconfig.PrivateApnAddress.Length == 0 && dconfig.PublicApnAddress != null && dconfig.PublicApnAddress.Length == 0)
				{
					logger.error("WRONG CONFIGURATION DUE TRYING SETTING BLANK PRIVATE & PUBLIC APN ADDRESSES!");
					logger.error("WRONG CONFIGURATION DUE TRYING SETTING BLANK PRIVATE & PUBLIC APN ADDRESSES!");
					logger.error("WRONG CONFIGURATION DUE TRYING SETTING BLANK PRIVATE & PUBLIC APN ADDRESSES!");
					logger.error("DEVICE-CONFIGURATION CANCELLED DUE PREVIOUS ERRORS.");
					dconfig = null;
				}
				// This is checked again because either check above may have cleared dconfig.
				if (dconfig == null && server == null)
				{
					return null;
				}

				IList<BinHeader> mbinResult = new List<BinHeader>();
				if (dconfig != null)
				{
					// Every device configuration sent gets these fixed activation settings; 1 * 60
					// * 60 is 3600.
					dconfig.ActivationDynamicDelay = 120;
					dconfig.ActivationDynamicModule = 150;
					dconfig.ActivationLongRetryCount = 1;
					dconfig.ActivationLongRetryDelay = 1 * 60 * 60;
					dconfig.ActivationMode = -1;
					dconfig.ActivationShortRetryCount = 2;
					dconfig.ActivationShortRetryDelay = 5;
					dconfig.ActivationTimeout = 1 * 60 * 60;
					BinDeviceConfiguration binDeviceConfiguration = new BinDeviceConfiguration();
					binDeviceConfiguration.Configuration = dconfig;
					BinHeader binDeviceConfigurationHeader = bridge.getBinHeader(binDeviceConfiguration, IModifier.MODIFIER_SET, 1);
					// The device configuration header is added before the contact server header.
					mbinResult.Add(binDeviceConfigurationHeader);
				}
				if (server != null)
				{
					BinContactServer binContactServer = new BinContactServer();
					binContactServer.Contact = server;
					BinHeader binContactServerHeader = bridge.getBinHeader(binContactServer, IModifier.MODIFIER_SET, 1);
					mbinResult.Add(binContactServerHeader);
				}
				return mbinResult;
			}

			internal virtual BinHeader getExitMessage<C>(DeviceAccount device, MessageBridge<C> bridge) where C : ChannelIO
			{
				// ConnectionExit wins over ConnectionClose. Both build an EXECUTE BinExitMessage
				// and differ only in the last getBinHeader argument, 1 or 64.
				bool exitCase = getBooleanKey("Case%d.ConnectionExit", false);
				bool closeCase = getBooleanKey("Case%d.ConnectionClose", false);
				BinHeader binExitMessage = null;
				if (exitCase)
				{
					binExitMessage = bridge.getBinHeader(new BinExitMessage(), IModifier.MODIFIER_EXECUTE, 1);
				}
				else if (closeCase)
				{
					binExitMessage = bridge.getBinHeader(new BinExitMessage(), IModifier.MODIFIER_EXECUTE, 64);
				}
				return binExitMessage;
			}
		}

		/// <summary>
		/// Cases are copied under the lock and matched outside it. The first case offering firmware
		/// stops the search. With configurationPriority, if that same case also yields
		/// configurations, the result is null and later cases are not tried.
		/// </summary>
		public virtual BinFirmware getFirmware<C>(DeviceAccount device, bool configurationPriority, MessageBridge<C> bridge) where C : ChannelIO
		{
			IList<FirmwareCase> listCases = new List<FirmwareCase>();
			lock (this.listCases)
			{
				((List<FirmwareCase>)listCases).AddRange(this.listCases);
			}
			BinFirmware binFirmware = null;
			IEnumerator<FirmwareCase> e = listCases.GetEnumerator();
			while (binFirmware == null && e.MoveNext())
			{
				FirmwareCase fc = e.Current;
				binFirmware = fc.matchFirmware(device);
				if (binFirmware != null && configurationPriority)
				{
					if (fc.matchConfigurations<C>(device, bridge) != null)
					{
						binFirmware = null;
						break;
					}
				}
			}
			return binFirmware;
		}

		/// <summary>
		/// Returns the first non-empty configuration list in case order, or null if no case yields
		/// one.
		/// </summary>
		public virtual IList<BinHeader> getConfigurations(DeviceAccount device, MessageBridge<EthernetIO> bridge)
		{
			IList<FirmwareCase> listCases = new List<FirmwareCase>();
			lock (this.listCases)
			{
				((List<FirmwareCase>)listCases).AddRange(this.listCases);
			}
			IList<BinHeader> binConfigurations = null;
			// The match runs in the loop's update clause. Each pass advances to the next case and
			// stores its result, and the condition stops once a non-empty list is held or the
			// cases run out.
			for (IEnumerator<FirmwareCase> e = listCases.GetEnumerator(); (binConfigurations == null || binConfigurations.Count == 0) && e.MoveNext(); binConfigurations = e.Current.matchConfigurations(device, bridge))
			{
			}
			return binConfigurations;
		}

	}
}
