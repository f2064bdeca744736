using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using FidoUniversal.core;
using FidoUniversal.core.operation.synchronization.cloud;
using FidoUniversal.domain;
using FidoUniversal.jsLayer;
using GalviNia.io;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Peers;
using TorneLor.io;
using Xunit;
using static Tests.FidoUniversal.Page;

namespace Tests.FidoUniversal
{
	/// <summary>The cloud jobs against the cloud peer. The app reads FIDO_CLOUD_URI once, when it
	/// starts, so the address is set when this assembly loads, on a port free then, and each test
	/// starts the peer there with its own data.</summary>
	[Collection("App")]
	public class CloudTests
	{
		private static int cloudPort;
		private static readonly string dataFolders = Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid().ToString("N"));

		[ModuleInitializer]
		internal static void PointTheAppAtTheCloudPeer()
		{
			cloudPort = Tests.Protocol.Net.FreePort();
			Environment.SetEnvironmentVariable("FIDO_CLOUD_URI", "http://127.0.0.1:" + cloudPort + "/ServiceCloud/");
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(dataFolders, true); } catch (IOException) { } };
		}

		private static object Row(int id, int domainID, string key, string value)
		{
			return new { ConfigurationID = id, DomainID = domainID, ConfigurationKey = key, ConfigurationValue = value, ConfigurationType = 1, LastModifiedDatetime = "2026-12-01T08:00:00", ApplicationID = 1 };
		}

		private static void Write(string folder, string type, params object[] rows)
		{
			File.WriteAllText(Path.Combine(folder, type + "s.json"), JsonConvert.SerializeObject(rows));
		}

		/// <summary>Revisions of the resources dated now, so that each is newer than what the app
		/// stored before.</summary>
		private static void Revisions(string folder, params string[] resources)
		{
			Write(folder, "Revision", resources.Select(r => (object)new { ResourceName = r, LastModifiedDatetime = DateTime.Now.ToString("o") }).ToArray());
		}

		/// <summary>A data folder of the peer with one domain (name "c&lt;id&gt;", serial "SN-&lt;id&gt;"), its
		/// configurations, one mobile provider and the revisions.</summary>
		private static string CloudData(int id, bool localMode, int serverPort)
		{
			string folder = Path.Combine(dataFolders, id.ToString());
			Directory.CreateDirectory(folder);
			Write(folder, "Domain", new { DomainID = id, DomainName = "c" + id, DisplayName = "Rete " + id, SerialNumber = "SN-" + id });
			Write(folder, "AppConfiguration", Row(1, id, "Application.LocalMode", localMode ? "true" : "false"),
				Row(2, id, "Modem.ServerHostname", "127.0.0.1"), Row(3, id, "Modem.ServerPort", serverPort.ToString()), Row(4, id + 1, "Modem.ServerPort", "1"));
			Write(folder, "MobileProvider", new { ProviderID = 9, ProviderName = "Linea " + id, ProviderCountry = "IT", SmscPhone = "+39300", ApnAddress = "web.example" });
			Revisions(folder, "AppConfiguration." + id, "MobileProvider");
			return folder;
		}

		private static Dictionary<string, string> Configurations(CoreContext context, int id)
		{
			return context.mainDatabaseManager.listAppConfigurations(new AppConfiguration { DomainID = id }).ToDictionary(c => c.ConfigurationKey, c => c.ConfigurationValue);
		}

		[Fact]
		public void AddDomainBySerialInLocalModeStoresTheDomainAndItsUserAndRefreshMatchesTheCloud()
		{
			CoreContext context = FidoApp.Start();
			int id = new Random().Next(100000, int.MaxValue / 2);
			string name = "c" + id, folder = CloudData(id, true, 40200);
			using var cloud = new CloudPeer(cloudPort, folder);
			using var calls = new JsCalls();
			try
			{
				Message added = Call(context, calls, "AddDomain", new { domainName = name, serialNumber = "SN-" + id });
				Assert.True(added.success);
				Assert.Contains(JToken.FromObject(added.data)["result"], d => (int)d["domainID"] == id);
				Assert.Equal(("c" + id, "SN-" + id), (context.mainDatabaseManager.getDomain(id).DomainName, context.mainDatabaseManager.getDomain(id).SerialNumber));
				// Only the domain's own rows, keyed by the app.
				Assert.Equal(new Dictionary<string, string> { ["Application.LocalMode"] = "true", ["Modem.ServerHostname"] = "127.0.0.1", ["Modem.ServerPort"] = "40200" }, Configurations(context, id));
				Assert.NotNull(context.mainDatabaseManager.getMobileProvider("Linea " + id));
				JObject registration = JObject.Parse(File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(folder, "RegisteredDevices")))));
				Assert.Equal((id, global::FidoUniversal.core.XamDeviceManager.Instance.GetDeviceUniqueIdentifier()), ((int)registration["DomainID"], (string)registration["DeviceIdentifier"]));

				// The domain's user is its name, with its name as password; a local-mode domain's
				// main view offers the measure list to share (action 101).
				Assert.True(Call(context, calls, "LoginUser", new { domainID = id, username = name, password = name }).success);
				Send(context, 6, "main");
				JToken main = JToken.FromObject(calls.Next("notifyChangeView", m => m.routeUrl == "main").data);
				Assert.Contains(main["listContext"], c => c["ListActions"].Values<int>().Contains(101));

				// A change that the cloud's revision does not announce is not fetched; up to date is success.
				Write(folder, "AppConfiguration", Row(1, id, "Application.LocalMode", "true"), Row(2, id, "Modem.ServerHostname", "127.0.0.2"));
				Assert.True(Call(context, calls, "ManualAppConfigSynchronization", null).success);
				Assert.Equal("127.0.0.1", Configurations(context, id)["Modem.ServerHostname"]);

				// Announced: updated, deleted and inserted to match the cloud, and in use.
				Write(folder, "AppConfiguration", Row(1, id, "Application.LocalMode", "true"), Row(2, id, "Modem.ServerHostname", "127.0.0.2"), Row(5, id, "Application.MeasureShare", "true"));
				Revisions(folder, "AppConfiguration." + id);
				Assert.True(Call(context, calls, "ManualAppConfigSynchronization", null).success);
				Assert.Equal(new Dictionary<string, string> { ["Application.LocalMode"] = "true", ["Modem.ServerHostname"] = "127.0.0.2", ["Application.MeasureShare"] = "true" }, Configurations(context, id));
				Assert.Equal("127.0.0.2", context.configuration.GetStringValue("Modem.ServerHostname", null));
			}
			finally
			{
				context.doLogout();
				context.configuration.Populate(new List<AppConfiguration>());
			}
		}

		[Fact]
		public void AddDomainFailsAndStoresNoDomainForAnUnknownSerialAStoppedCloudOrAnUnreachableCustomerServer()
		{
			CoreContext context = FidoApp.Start();
			int id = new Random().Next(100000, int.MaxValue / 2);
			string folder = CloudData(id, false, Tests.Protocol.Net.FreePort());
			using var calls = new JsCalls();
			try
			{
				using (new CloudPeer(cloudPort, folder))
				{
					Message unknown = Call(context, calls, "AddDomain", new { domainName = "c" + id, serialNumber = "SN-" + (id + 1) });
					Assert.Equal((false, 2619), (unknown.success, unknown.error));
					Assert.Null(context.mainDatabaseManager.getDomain(id));
					Assert.False(Directory.Exists(Path.Combine(folder, "RegisteredDevices")));

					// Outside local mode the users come from the customer server; with none
					// listening the connection fails (2) and the new domain is taken back.
					Message noServer = Call(context, calls, "AddDomain", new { domainName = "c" + id, serialNumber = "SN-" + id });
					Assert.Equal((false, 2), (noServer.success, noServer.error));
					Assert.Null(context.mainDatabaseManager.getDomain(id));
				}

				Message stopped = Call(context, calls, "AddDomain", new { domainName = "c" + id, serialNumber = "SN-" + id });
				Assert.False(stopped.success);
				Assert.Null(context.mainDatabaseManager.getDomain(id));
				// The app still answers.
				Assert.False(Call(context, calls, "LoginUser", new { domainID = id, username = "c" + id, password = "c" + id }).success);
			}
			finally
			{
				context.configuration.Populate(new List<AppConfiguration>());
			}
		}

		[Fact]
		public void SyncFirmwareDownloadsTheFirmwareFilesTheCloudNames()
		{
			CoreContext context = FidoApp.Start();
			int id = new Random().Next(100000, int.MaxValue / 2);
			string folder = CloudData(id, true, 40200);
			Directory.CreateDirectory(Path.Combine(folder, "Firmwares"));
			File.WriteAllText(Path.Combine(folder, "Firmwares", "G2C-" + id + ".hex"), ":020000041D00DD\n:00000001FF\n");
			Write(folder, "Firmware", new { FirmwareID = id, FirmwareVersion = 600, DeviceClass = 1, DeviceClassMask = 0, DeviceCustomization = 0, BoardRevision = 1, ReleaseDate = "2026-11-02T00:00:00", FirmwareFile = "Firmwares/G2C-" + id + ".hex", DomainID = id },
				new { FirmwareID = id + 1, FirmwareVersion = 600, DeviceClass = 1, DeviceClassMask = 0, DeviceCustomization = 0, BoardRevision = 1, ReleaseDate = "2026-11-02T00:00:00", FirmwareFile = "Firmwares/G2C-" + id + ".hex", DomainID = -1 });
			Revisions(folder, "Firmware." + id);
			using var cloud = new CloudPeer(cloudPort, folder);

			Assert.True(new SyncFirmware(context, id).execute());
			// Only the domain's firmware, stored under the name the app gives it.
			Firmware stored = Assert.Single(context.mainDatabaseManager.listFirmwares(new Firmware { DomainID = id }));
			Assert.Equal("FW-" + id + "-upgrade.hex", stored.FirmwareFile);
			Assert.Null(context.mainDatabaseManager.getFirmware(id + 1));
			Assert.Equal(":020000041D00DD\n:00000001FF\n", File.ReadAllText(new AFile(FileSystem.Extra, stored.FirmwareFile).AbsolutePath));
		}
	}
}
