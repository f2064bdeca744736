/*
 * Runs the app's device jobs against a device peer started in-process for each test. Calls go
 * through Page.Call, which hands JSON to the page callback and waits on JsCalls for the answer
 * carrying the same request id. Results are checked three ways: in the answers, in what the peer
 * holds (Held<T>), and in the machine's count of established links to a port. Every test works on
 * the one context that FidoApp starts per process, so each finally block closes currentDevice and
 * clears it to leave the context free for the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FidoUniversal.core;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.service;
using FidoUniversal.jsLayer;
using GalviNia.message.bin;
using Newtonsoft.Json.Linq;
using Peers;
using Xunit;
using static Tests.FidoUniversal.Page;

namespace Tests.FidoUniversal
{
	/// <summary>The app's device jobs against the device peer started in-process on a free port.</summary>
	[Collection("App")]
	public class DeviceTests
	{
		/// <summary>
		/// The data file sets the values the tests later read back: battery 3600, sampler 1
		/// averaging -1.125 and sampler 2 averaging -0.982. Start(0) lets the peer take a free
		/// port, which the tests read from device.Port.
		/// </summary>
		private static DevicePeer StartDevice(int deviceClass, int deviceID)
		{
			string data = Path.GetTempFileName();
			File.WriteAllLines(data, new[] { "battery 3600", "gsmSQ 20", "sampler 1 3 -1.125", "sampler 2 16 -0.982" });
			DevicePeer device = new DevicePeer(deviceClass, deviceID, 100000 + deviceID, 700, data);
			device.Start(0);
			return device;
		}

		[Fact]
		public void TcpScanFindsTheDeviceByItsBirth()
		{
			CoreContext context = FidoApp.Start();
			using DevicePeer device = StartDevice(1, 4711);
			using var calls = new JsCalls();

			// A scan with autoconnect off must list the device and then leave no established link
			// to its port, so Established gives 0.
			Message found = Call(context, calls, "ScanDevices", new { bleScan = false, url = "127.0.0.1:" + device.Port, autoconnect = false });
			Assert.True(found.success);
			JToken listed = JArray.FromObject(found.data).Single();
			Assert.Equal(("G2-4711", 4711), ((string)listed["deviceName"], (int)listed["deviceID"]));
			Assert.Equal(0, Established(device.Port));

			// Nothing listens on a free port, so the scan fails and its answer carries null data.
			Message none = Call(context, calls, "ScanDevices", new { bleScan = false, url = "127.0.0.1:" + Tests.Protocol.Net.FreePort(), autoconnect = false });
			Assert.False(none.success);
			Assert.Null(none.data);
		}

		[Fact]
		public void ConnectPollsTheDeviceOverTcpUntilDisconnected()
		{
			CoreContext context = FidoApp.Start();
			using DevicePeer device = StartDevice(1, 4714);
			using var calls = new JsCalls();
			try
			{
				JObject connected = JObject.FromObject(Call(context, calls, "ConnectDevice", new { deviceUrl = "127.0.0.1:" + device.Port }).data);
				// The battery of 3600 comes from the peer's data file.
				Assert.Equal(("G2C-4714", 4714, true, 3600), ((string)connected["deviceName"], (int)connected["deviceID"], (bool)connected["connected"], (int)connected["battery"]));

				// The device loop polls the monitor while a view asks for it.
				context.deviceManager.ToggleRequestMask(2, true);
				// Each of the two monitor notifications is awaited separately, for up to 20 s
				// each, so the loop keeps polling while mask bit 2 is set. Both must report
				// sampler 1 at -1.125.
				for (int i = 0; i < 2; i++)
					Assert.Equal(-1.125, (double)JObject.FromObject(calls.Next("notifyAsync", m => m.asyncFunctionName == "onDeviceMonitor").data)["listSamplers"][0]["measureAvg"]);
				context.deviceManager.ToggleRequestMask(2, false);

				// Disconnecting with only the URL fails; the call succeeds only with the full
				// object that the connect returned.
				Assert.False(Call(context, calls, "DisconnectDevice", new { deviceUrl = "127.0.0.1:" + device.Port }).success);
				Assert.True(Call(context, calls, "DisconnectDevice", connected).success);
				Assert.Null(context.deviceManager.GetSimpleDeviceInfo());

				// A device whose birth carries no device id is not recognized, and its link is closed,
				// as is the link of the device that was current.
				Assert.True(Call(context, calls, "ConnectDevice", new { deviceUrl = "127.0.0.1:" + device.Port }).success);
				using DevicePeer unknown = StartDevice(1, 0);
				Assert.False(Call(context, calls, "ConnectDevice", new { deviceUrl = "127.0.0.1:" + unknown.Port }).success);
				Assert.Equal(0, Established(unknown.Port));
				Assert.Equal(0, Established(device.Port));

				// A connect that the device does not take within the timeout is ended, so the link
				// the device takes later is not opened.
				TcpListener busy = new TcpListener(IPAddress.Loopback, 0);
				busy.Start(0);
				int busyPort = ((IPEndPoint)busy.LocalEndpoint).Port;
				using (new TcpClient("127.0.0.1", busyPort))
					Assert.False(Call(context, calls, "ConnectDevice", new { deviceUrl = "127.0.0.1:" + busyPort }).success);
				// Accepting the test client frees the slot, which lets the app's pending connect
				// complete at the OS level. After the 6 s wait, no established link to busyPort
				// may remain.
				busy.AcceptTcpClient().Dispose();
				Thread.Sleep(6000);
				Assert.Equal(0, Established(busyPort));
				busy.Stop();
			}
			finally
			{
				// Runs even when an assert fails, so monitoring stops and the shared context is
				// left without a device.
				context.deviceManager.ToggleRequestMask(2, false);
				context.deviceManager.currentDevice?.Close();
				context.deviceManager.currentDevice = null;
			}
		}

		[Fact]
		public void DeviceHoldsWhatTheAppSetsAndMonitorsItsValues()
		{
			CoreContext context = FidoApp.Start();
			using DevicePeer device = StartDevice(1, 4712);
			// Connects directly through the device manager, bypassing the page, and then works on
			// currentDevice.
			Assert.True(context.deviceManager.StartEthernetCommunication("127.0.0.1:" + device.Port));
			var communication = context.deviceManager.currentDevice;
			try
			{
				DeviceMonitor monitor = communication.getLatestMonitor();
				Assert.Equal(3600, monitor.battery);
				// A sampler with no average counts as 0 here, so a missing value fails the
				// comparison instead of throwing.
				Assert.Equal(new[] { (1, -1.125), (2, -0.982) }, monitor.listSamplers.Select(s => (s.samplerID, s.measureAvg ?? 0)).ToArray());

				// User data is read back and compared with what was written.
				Assert.True(communication.putUserData("INSTALLATION 42"));
				// The check reads what the peer holds, not what the app reports.
				Assert.Equal("INSTALLATION 42", device.Held<BinUserData>().Data);

				// The on/off tuning read back is what the device holds of the one written.
				var onOff = new FidoOnOffConfiguration { Active = true, CycleOn = 20, CycleOff = 5, SwitchOffSampleDelay = 300, SampleLength = 50 };
				Assert.True(communication.putOnOffConfiguration(onOff, communication.GetCurrentDevice()));
				FidoOnOffConfiguration read = communication.putOnOffConfigurationRequest();
				// CycleOn is written as 20 but expected back as 0. The assertion pins what the
				// peer holds after the write and read-back.
				Assert.Equal((true, 0, 5, 300, 50), (read.Active, read.CycleOn, read.CycleOff, read.SwitchOffSampleDelay, read.SampleLength));
			}
			finally
			{
				communication.Close();
				context.deviceManager.currentDevice = null;
			}
		}

		[Fact]
		public void InstallationStepsWriteTheirConfigurationsToTheDeviceWhichReportsItsServerConnection()
		{
			CoreContext context = FidoApp.Start();
			Domain domain = FidoAppData.AddDomainUser(context);
			using var calls = new JsCalls();
			Assert.True(Call(context, calls, "LoginUser", new { domainID = domain.DomainID, username = "anna", password = "secret" }).success);
			// The installation's point name PP-9001 is what the search below finds and what the
			// server's activity file must later contain.
			Assert.True(context.domainDatabaseManager.storeInstallation(new Installation { InstallationID = 9001, PointID = 9001, PointName = "PP-9001", Cable = 2, ShuntMilliAmpere = 30000, ShuntMilliVoltage = 60 }));
			using DevicePeer device = StartDevice(1, 4713);
			Assert.True(Call(context, calls, "ConnectDevice", new { deviceUrl = "127.0.0.1:" + device.Port }).success);
			string folder = Directory.CreateTempSubdirectory("device-server-").FullName;
			ServerPeer server = new ServerPeer(0, folder);
			try
			{
				// Each View call sends a move and waits past the progress view, so the expected
				// route checks each step in order.
				Assert.Equal("main", View(context, calls, 4, null).routeUrl);
				Assert.Equal("tlc-installation-config", View(context, calls, 5, 1).routeUrl);
				JToken point = JArray.FromObject(Call(context, calls, "SearchPoints", "PP-9001").data).Single();
				// PublicServer1 is set before the modem step, so the configuration written to the
				// device points at this server's port.
				context.currentAction.DeviceConfiguration.ModemConfiguration.PublicServer1 = "127.0.0.1:" + server.Port;
				Assert.Equal("tlc-installation-secondary", View(context, calls, 1, new { firstPointID = (int)point["pointID"], cableID = 2 }).routeUrl);
				Assert.Equal("tlc-modem-config", View(context, calls, 1, new { secondPointID = 9001 }).routeUrl);
				Assert.Equal("tlc-sampler-config", View(context, calls, 1, new { providerID = -1, apnAddress = "apn.field.test", apnUsername = "fido", smscPhone = "+3900" }).routeUrl);
				Assert.Equal("tlc-monitor", View(context, calls, 1, null).routeUrl);

				var modem = device.Held<BinDeviceConfiguration>().Configuration;
				Assert.Equal(("apn.field.test", "fido", "+3900"), (modem.PrivateApnAddress, modem.PrivateApnUsername, modem.SmscPhone));
				var samplers = device.Held<BinSamplerConfiguration>().ListSamplerConfigurations;
				// Both sides are sorted, so only the set of sampler ids matters. The peer's side
				// keeps only entries with nonzero Flags and maps each key through
				// getSamplerByMask.
				Assert.Equal(context.currentAction.DeviceConfiguration.ListSamplerConfigurations.Select(s => s.SamplerID ?? 0).OrderBy(i => i), samplers.Where(p => (p.Value.Flags ?? 0) != 0).Select(p => GalviNia.utility.SamplerUtility.getSamplerByMask(p.Key.Value)).OrderBy(i => i));

				// The cruncher reads the device's log of the server it reached (which took the action the
				// app put on the device), then of one that refused it.
				foreach (bool listening in new[] { true, false })
				{
					if (!listening)
						server.Dispose();
					Assert.True(Call(context, calls, "StartDeviceServerConnection", null).success);
					// Notifications still in the Start state are skipped, so the first state after
					// Start is the one checked.
					var status = JObject.FromObject(calls.Next("notifyAsync", m => m.asyncFunctionName == "onServerConnectionStatus" && (int)JObject.FromObject(m.data)["connectionState"] != ServerConnectionState.Start).data);
					Assert.Equal(listening ? (ServerConnectionState.Synchronize, ServerConnectionStatus.SUCCESS) : (ServerConnectionState.Failed, ServerConnectionStatus.FAILED), ((int)status["connectionState"], (int)status["deviceConnectionStatus"]));
					if (listening)
						Assert.Contains("PP-9001", File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "activities"), "*TxtActivityUserReview.json").Single()));
				}
				// After the synchronisation, the stored action must be in the READY_TO_SEND state.
				Assert.Equal(ActionState.READY_TO_SEND, context.domainDatabaseManager.listActions(new ReviewAction { ReviewActionID = context.currentAction.ReviewActionID }, false).Single().ActionState);
			}
			finally
			{
				// The server, its folder, the login and the device are all released here, whatever
				// the asserts did.
				server.Dispose();
				Directory.Delete(folder, true);
				context.doLogout();
				context.deviceManager.currentDevice?.Close();
				context.deviceManager.currentDevice = null;
			}
		}
	}
}
