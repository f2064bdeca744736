using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using FidoUniversal.core;
using FidoUniversal.core.operation;
using FidoUniversal.core.operation.message;
using FidoUniversal.core.operation.synchronization.server;
using FidoUniversal.domain;
using GalviNia.io.ethernet;
using Newtonsoft.Json.Linq;
using Peers;
using Xunit;

namespace Tests.FidoUniversal
{
	/// <summary>The app's server sync classes against the server peer started in-process on a free
	/// port, with a copy of the peer's shipped data.</summary>
	[Collection("App")]
	public class ServerSyncTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "server-peer-" + Guid.NewGuid().ToString("N"));
		private readonly ServerPeer peer;
		private readonly CoreContext context = FidoApp.Start();

		public ServerSyncTests()
		{
			string data = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(data, "stubs/Peers/data/server")))
				data = Path.GetDirectoryName(data);
			Directory.CreateDirectory(folder);
			foreach (string file in new[] { "users.json", "installations.json" })
				File.Copy(Path.Combine(data, "stubs/Peers/data/server", file), Path.Combine(folder, file));
			peer = new ServerPeer(0, folder);
		}

		public void Dispose()
		{
			context.doLogout();
			peer.Dispose();
			Directory.Delete(folder, true);
		}

		/// <summary>A new domain (holding the user "anna") whose app configurations point the customer
		/// server at the port, selected as the current one.</summary>
		private Domain selectServerDomain(int port)
		{
			Domain domain = FidoAppData.AddDomainUser(context);
			foreach (var (key, value) in new[] { ("Modem.ServerHostname", "127.0.0.1"), ("Modem.ServerPort", port.ToString()), ("Application.LocalMode", "false") })
				Assert.True(context.mainDatabaseManager.insertItem(new AppConfiguration { DomainID = domain.DomainID, ConfigurationKey = key, ConfigurationValue = value }));
			context.selectDomain(domain);
			return domain;
		}

		private EthernetBridge connect()
		{
			var start = new StartServerConnection(context);
			Assert.True(start.execute());
			return start.ServerBridge;
		}

		/// <summary>Rewrites a data file of the peer keeping the rows that match.</summary>
		private void keepRows(string file, Func<JToken, bool> keep)
		{
			string path = Path.Combine(folder, file);
			File.WriteAllText(path, new JArray(JArray.Parse(File.ReadAllText(path)).Where(keep)).ToString());
		}

		[Fact]
		public void SyncUsersStoresTheStreamedUsersAndRemovesTheOnesTheServerNoLongerHas()
		{
			Domain domain = selectServerDomain(peer.Port);
			EthernetBridge bridge = connect();
			Assert.True(new SyncUsers(context, bridge, domain.DomainName).execute());
			// "anna" is not on the server: gone; the server's users log in with their passwords.
			Assert.Null(context.domainDatabaseManager.getUser("anna"));
			Assert.True(context.doLogin(domain.DomainID.Value, "giulia", "giulia1", false, "en"));
			Assert.False(context.doLogin(domain.DomainID.Value, "marco", "giulia1", false, "en"));
			Assert.True(context.doLogin(domain.DomainID.Value, "marco", "marco1", false, "en"));
			FidoUser marco = context.domainDatabaseManager.getUser("marco");
			Assert.Equal(1, marco.ListRights.Single(r => r.RightClassID == 0).RightTypeID);
			Assert.Equal((1, 1), (marco.ListPermissions.Single().ItemID.Value, marco.ListPermissions.Single().ItemTypeID.Value));

			// Same users: the checksums agree and nothing changes; one user less: it is removed.
			Assert.True(new SyncUsers(context, bridge, domain.DomainName).execute());
			keepRows("users.json", u => (string)u["Username"] != "giulia");
			Assert.True(new SyncUsers(context, bridge, domain.DomainName).execute());
			bridge.close();
			Assert.Null(context.domainDatabaseManager.getUser("giulia"));
			Assert.NotNull(context.domainDatabaseManager.getUser("marco"));
		}
	}
}
