/*
 * Runs the app's server synchronization operations against an in-process server peer that serves
 * copies of its stub user and installation data from a per-test temporary folder. Each test
 * creates a domain whose configuration points the app at the peer's port, opens a connection
 * through StartServerConnection, runs one or more sync operations over the returned bridge, then
 * checks the domain database and the files the peer wrote. Some tests rewrite the copied JSON
 * files between runs to show that rows the server no longer has are removed locally. Dispose logs
 * out, stops the peer and deletes the folder, so each test starts from fresh data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FidoUniversal.core;
using FidoUniversal.core.operation;
using FidoUniversal.core.operation.message;
using FidoUniversal.core.operation.synchronization.server;
using FidoUniversal.domain;
using FidoUniversal.jsLayer;
using GalviNia.io.ethernet;
using Newtonsoft.Json.Linq;
using Peers;
using Xunit;
using static Tests.FidoUniversal.Page;

namespace Tests.FidoUniversal
{
	/// <summary>The app's server sync classes against the server peer started in-process on a free
	/// port, with a copy of the peer's shipped data.</summary>
	[Collection("App")]
	public class ServerSyncTests : IDisposable
	{
		/// <summary>
		/// The folder is unique to each test instance, so a test that rewrites the peer's data
		/// files cannot affect another test.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "server-peer-" + Guid.NewGuid().ToString("N"));
		private readonly ServerPeer peer;
		/// <summary>
		/// xUnit runs tests of the "App" collection one at a time, so only one test at a time works
		/// with the started app.
		/// </summary>
		private readonly CoreContext context = FidoApp.Start();

		public ServerSyncTests()
		{
			// Walks up from the output directory until an ancestor holds the stub data; if none
			// does, GetDirectoryName reaches null and Path.Combine throws, failing the test in its
			// constructor.
			string data = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(data, "stubs/Peers/data/server")))
				data = Path.GetDirectoryName(data);
			Directory.CreateDirectory(folder);
			// Only these two files are copied; the peer writes activities, photos and measures
			// into subfolders of this same folder, which the tests read back.
			foreach (string file in new[] { "users.json", "installations.json" })
				File.Copy(Path.Combine(data, "stubs/Peers/data/server", file), Path.Combine(folder, file));
			// Constructed with port 0; the tests always address it through peer.Port.
			peer = new ServerPeer(0, folder);
		}

		public void Dispose()
		{
			context.doLogout();
			peer.Dispose();
			// The recursive delete also removes everything the peer wrote during the test.
			Directory.Delete(folder, true);
		}

		/// <summary>A new domain (holding the user "anna") whose app configurations point the customer
		/// server at the port, selected as the current one.</summary>
		private Domain selectServerDomain(int port)
		{
			Domain domain = FidoAppData.AddDomainUser(context);
			// Every insert is asserted, so a failed write stops the test before the domain is
			// selected with partial configuration.
			foreach (var (key, value) in new[] { ("Modem.ServerHostname", "127.0.0.1"), ("Modem.ServerPort", port.ToString()), ("Application.LocalMode", "false") })
				Assert.True(context.mainDatabaseManager.insertItem(new AppConfiguration { DomainID = domain.DomainID, ConfigurationKey = key, ConfigurationValue = value }));
			context.selectDomain(domain);
			return domain;
		}

		private EthernetBridge connect()
		{
			// The returned bridge is shared by every sync operation of a test and closed by the
			// test itself.
			var start = new StartServerConnection(context);
			Assert.True(start.execute());
			return start.ServerBridge;
		}

		/// <summary>Rewrites a data file of the peer keeping the rows that match.</summary>
		private void keepRows(string file, Func<JToken, bool> keep)
		{
			string path = Path.Combine(folder, file);
			// Parses the file as a JSON array, keeps the tokens for which keep is true and
			// overwrites the file; the later sync runs show the peer reads the edited file.
			File.WriteAllText(path, new JArray(JArray.Parse(File.ReadAllText(path)).Where(keep)).ToString());
		}

		[Fact]
		public void SyncUsersStoresTheStreamedUsersAndRemovesTheOnesTheServerNoLongerHas()
		{
			Domain domain = selectServerDomain(peer.Port);
			EthernetBridge bridge = connect();
			// The domain's own user is not in the server's data, so the sync deletes it locally.
			Assert.True(new SyncUsers(context, bridge, domain.DomainName).execute());
			// "anna" is not on the server: gone; the server's users log in with their passwords.
			Assert.Null(context.domainDatabaseManager.getUser("anna"));
			Assert.True(context.doLogin(domain.DomainID.Value, "giulia", "giulia1", false, "en"));
			// A wrong password is refused, so the stored credentials are per user.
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

		[Fact]
		public void SyncInstallationsStoresTheInstallationsWithTheirPointsAndDropsTheOnesTheServerNoLongerHas()
		{
			Domain domain = selectServerDomain(peer.Port);
			EthernetBridge bridge = connect();
			Assert.True(new SyncInstallations(context, bridge, domain.DomainName).execute());
			List<Installation> stored = context.domainDatabaseManager.listInstallations(new Installation());
			// Sorted before comparing because the stored order is not part of the expectation:
			// three points over two systems.
			Assert.Equal(new[] { (10, 101), (10, 102), (11, 111) }, stored.Select(i => (i.SystemID.Value, i.PointID.Value)).OrderBy(i => i));
			Assert.All(stored, i => Assert.Equal((1, "Pipeline A"), (i.ZoneID.Value, i.PlantName)));
			// The app's search finds a point by the elements of its name.
			Assert.Equal(102, context.domainDatabaseManager.searchInstallations(new global::FidoUniversal.domain.Filters.FilterInstallation
				{ SearchElementLike = global::FidoUniversal.jalroza.operation.ISearchElements.getLikeElement("102 bridge") }).Single().PointID);

			// Unchanged on the server: the tree's checksums agree; a point removed there goes here too.
			Assert.True(new SyncInstallations(context, bridge, domain.DomainName).execute());
			keepRows("installations.json", i => (int)i["PointID"] != 111);
			Assert.True(new SyncInstallations(context, bridge, domain.DomainName).execute());
			bridge.close();
			Assert.Equal(new[] { 101, 102 }, context.domainDatabaseManager.listInstallations(new Installation()).Select(i => i.PointID.Value).OrderBy(i => i));
		}

		[Fact]
		public void SyncActivitySendsATerminatedActionAndMarksItSyncedThenSyncPhotoSendsItsPhoto()
		{
			Domain domain = selectServerDomain(peer.Port);
			EthernetBridge bridge = connect();
			Assert.True(new SyncUsers(context, bridge, domain.DomainName).execute());
			Assert.True(context.doLogin(domain.DomainID.Value, "marco", "marco1", false, "en"));
			// Starting the action sets currentAction, whose ID is read before terminating it and
			// is later used to reload the action.
			context.onActionStart(1);
			int actionID = context.currentAction.ReviewActionID.Value;
			// The point the action reviews, as the installation views choose it.
			context.currentAction.ReviewInstallation = new ReviewInstallation { PointID = 101, PointName = "PT 101 Valve" };
			Assert.True(new TakePhoto(context, new global::FidoUniversal.jsLayer.Message()).execute());
			Assert.True(new TerminateAction(context, new global::FidoUniversal.jsLayer.Message()).execute());

			var activities = new SyncActivity(context, bridge, domain.DomainName);
			// All six synchronization kinds are enabled so the terminated action is sent.
			activities.setSyncronizationTypes(true, true, true, true, true, true);
			Assert.True(activities.execute());
			Assert.True(new SyncPhoto(context, bridge, domain.DomainName).execute());
			bridge.close();

			// The same status, 3, appears on the local action, in the activity file the peer wrote
			// and on the photo.
			Assert.Equal(3, context.domainDatabaseManager.getAction(actionID, true).ActionState);
			// The peer stores each activity as a file ending in "-TxtActivity.json"; First takes
			// the one this action produced.
			JObject activity = JObject.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "activities"), "*-TxtActivity.json").First()));
			Assert.Equal((3, "marco"), ((int)activity["ActivityStatus"], (string)activity["Username"]));
			ReviewPhoto photo = context.domainDatabaseManager.getAction(actionID, true).listReviewPhoto.Single();
			Assert.Equal(3, photo.PhotoState);
			Assert.Equal(File.ReadAllBytes(photo.PhotoPath), File.ReadAllBytes(Directory.GetFiles(Path.Combine(folder, "photos")).Single()));
		}

		[Fact]
		public void SyncMeasureSendsTheMeasureFileWhole()
		{
			Domain domain = selectServerDomain(peer.Port);
			// The measure file lies at the top of the peer's folder, while the peer's copy goes
			// into "measures", so Single finds only the copy.
			string file = Path.Combine(folder, "M_" + Guid.NewGuid().ToString("N") + ".dax");
			// 3 × 4096 + 123 = 12411 bytes, not a multiple of 4096; seed 7 makes the contents the
			// same on every run.
			byte[] bytes = new byte[3 * 4096 + 123];
			new Random(7).NextBytes(bytes);
			File.WriteAllBytes(file, bytes);
			var measure = new FidoMeasure { DaxFilepath = file, State = 0, FromDateTime = DateTime.Now.AddHours(-1), ToDateTime = DateTime.Now };
			Assert.True(context.domainDatabaseManager.insertItem(measure));

			EthernetBridge bridge = connect();
			var sync = new SyncMeasure(context, bridge, domain.DomainName) { MeasureToSynchronize = new List<FidoMeasure> { measure } };
			Assert.True(sync.execute());
			bridge.close();
			Assert.Equal(bytes, File.ReadAllBytes(Directory.GetFiles(Path.Combine(folder, "measures")).Single()));
			// The operation updates the very object passed in MeasureToSynchronize, moving State
			// from 0 to 1.
			Assert.Equal(1, measure.State);
		}

		[Fact]
		public void ActivitySyncronizationTakesTheUsersOfTheSyncServerAndClosesItsConnection()
		{
			// The domain points at a free port with nothing listening, so the users can only come
			// from the address in FIDO_SYNC_SERVER.
			Domain domain = selectServerDomain(Tests.Protocol.Net.FreePort());
			string server = Environment.GetEnvironmentVariable("FIDO_SYNC_SERVER");
			// The previous value is restored in finally so later tests see the environment
			// unchanged.
			Environment.SetEnvironmentVariable("FIDO_SYNC_SERVER", "127.0.0.1:" + peer.Port);
			try
			{
				using var calls = new JsCalls();
				Assert.True(Call(context, calls, "ActivitySyncronization", null).success);
				// Established is expected to report 0 for the peer's port once the call returns.
				Assert.Equal(0, Established(peer.Port));
				// The login succeeds only because the call stored the server's users.
				Assert.True(context.doLogin(domain.DomainID.Value, "marco", "marco1", false, "en"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("FIDO_SYNC_SERVER", server);
			}
		}

		[Fact]
		public void ManualServerSynchronizationThroughThePageThenWithTheServerStoppedFailsWithError2()
		{
			Domain domain = selectServerDomain(peer.Port);
			Assert.True(context.doLogin(domain.DomainID.Value, "anna", "secret", false, "en"));
			using var calls = new JsCalls();
			Send(context, 4, null);
			calls.Next("notifyChangeView", m => true);
			Send(context, 5, 5);
			// The first view change is consumed unchecked; only the second must route to the
			// server synchronization view.
			Assert.Equal("server-synchronization", calls.Next("notifyChangeView", m => true).routeUrl);

			// Send returns the request id that the final notifyCallback must carry.
			int sync = Send(context, 3, null, "ManualServerSynchronization");
			var steps = new List<string>();
			// Collects the reported steps in order, adding a step only when it differs from the
			// last one, until the photo step appears; each report's percentage must lie in 0–100.
			while (steps.LastOrDefault() != "ServerSync.SyncPhotos")
			{
				JObject progress = JObject.FromObject(calls.Next("notifyAsync", m => m.asyncFunctionName == "onServerSyncProgress").data);
				Assert.InRange((double)progress["currentStepPercentage"], 0, 100);
				string step = (string)progress["currentStepInfo"];
				if (steps.LastOrDefault() != step) steps.Add(step);
			}
			Assert.Equal(new[] { "ServerSync.SyncUsers", "ServerSync.SyncInstallations", "ServerSync.SyncActivities", "ServerSync.SyncPhotos" }, steps);
			Assert.True(calls.Next("notifyCallback", m => m.requestId == sync).success);
			// The current domain's database now holds the server's points.
			Assert.Single(JArray.FromObject(Call(context, calls, "SearchPoints", "102 bridge").data));
			Assert.Empty(JArray.FromObject(Call(context, calls, "SearchPoints", "zzz").data));

			// With the peer stopped, the same synchronization returns success false and
			// BaseOperation.ERROR_NETWORK in the message.
			peer.Dispose();
			Message refused = Call(context, calls, "ManualServerSynchronization", null);
			Assert.Equal((false, BaseOperation.ERROR_NETWORK), (refused.success, refused.error));
		}
	}
}
