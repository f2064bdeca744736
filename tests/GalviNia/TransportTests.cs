using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GalviNia.io.ble;
using GalviNia.io.ethernet;
using GalviNia.io.ethernet.tunnel;
using GalviNia.io.file;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message;
using GalviNia.message.id;
using GalviNia.service;
using Plugin.BLE;
using Sockets.Plugin;
using Tests.TorneLor;
using TorneLor.io;
using Xunit;
using File = System.IO.File;

namespace Tests.Protocol
{
	internal static class Net
	{
		public static int FreePort()
		{
			// Binding to port 0 makes the system choose an unused loopback port; the listener is
			// stopped so the caller can bind that port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint) listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>The device side: takes a BIRTH request on the bridge and answers it with this identity.</summary>
		public static Task AnswerBirth(EthernetBridge device, int deviceID, int firmware) => Task.Run(() =>
		{
			// Blocks on the task's thread until a BIRTH request arrives; the response is built
			// from that request so the client can pair them.
			BinHeader request = device.takeBinRequest<BinBirth>(typeof(BinBirth));
			Assert.NotNull(request);
			BinHeader response = device.newBinResponse(IMessageType.MESSAGE_SUCCESS, request);
			// The callers compare these exact values against the response they receive.
			response.Message = new BinBirth { DeviceID = deviceID, MacAddress = 0x00A1B2C3, FirmwareVersion = firmware, SenderTime = new DateTime(2025, 1, 2, 3, 4, 5), DeviceClass = 4 };
			Assert.True(device.replyBinRequest(IMessageType.MESSAGE_SUCCESS, response));
		});

		/// <summary>The listener starts on the accepting thread, so the client tries again until it is up.</summary>
		public static bool Connect(EthernetIO client, int port)
		{
			// Up to 50 attempts, 100 ms apart, each with the given connect timeout; false only
			// when all fail.
			for (int attempt = 0; attempt < 50; attempt++)
			{
				if (client.connect("127.0.0.1", port, 3000)) return true;
				System.Threading.Thread.Sleep(100);
			}
			return false;
		}

		public static T Within<T>(Task<T> task, int seconds = 20)
		{
			// A hung exchange fails with "timed out" instead of blocking the test run; Result
			// rethrows a faulted task's exception wrapped in an AggregateException.
			Assert.True(task.Wait(TimeSpan.FromSeconds(seconds)), "timed out");
			return task.Result;
		}
	}

	public class EthernetTransportTests
	{
		[Fact]
		public void TunnelRelaysBytesBetweenEntryAndExit()
		{
			int entry = Net.FreePort(), exit = Net.FreePort();
			var tunnel = new EthernetTunnelIO(new Logger(2, "TunnelTest"), entry, exit, 200, 1024);
			// start blocks, so it runs on a long-running task while the test connects to both
			// ends.
			Task.Factory.StartNew(tunnel.start, TaskCreationOptions.LongRunning);
			using TcpClient exitClient = connect(exit), entryClient = connect(entry);
			// Includes 0, 0x7F, 0x80 and 0xFF to show that byte values pass unchanged, then a
			// reply checks the opposite direction.
			byte[] there = { 0, 1, 2, 0x7F, 0x80, 0xFF, (byte) 'A' };
			entryClient.GetStream().Write(there);
			Assert.Equal(there, read(exitClient, there.Length));
			byte[] back = System.Text.Encoding.ASCII.GetBytes("answer");
			exitClient.GetStream().Write(back);
			Assert.Equal(back, read(entryClient, back.Length));
		}

		private static TcpClient connect(int port)
		{
			// A SocketException is retried only while attempt < 50; on the 51st failure the filter
			// is false and the exception reaches the test.
			for (int attempt = 0; ; attempt++)
			{
				try { return new TcpClient("127.0.0.1", port); }
				catch (SocketException) when (attempt < 50) { System.Threading.Thread.Sleep(100); }
			}
		}

		private static byte[] read(TcpClient client, int count)
		{
			// Read can return fewer bytes than asked, so it loops until count bytes arrive; a
			// return of 0 means the peer closed and fails the assertion, and the 15 s timeout
			// stops a silent hang.
			client.ReceiveTimeout = 15000;
			var data = new byte[count];
			for (int n = 0; n < count;)
			{
				int got = client.GetStream().Read(data, n, count - n);
				Assert.True(got > 0);
				n += got;
			}
			return data;
		}
	}

	/// <summary>These set process-wide state: ServiceContext (binary mode, file-system root) and the BLE stand-in's device list.</summary>
	[Collection("Environment")]
	public class EnvironmentTransportTests
	{
		[Fact]
		public void EthernetClientAndServerExchangeABirth()
		{
			int port = Net.FreePort();
			var log = new Logger(4096, "EthernetTest");
			ServiceContext.BinNative = false; // binary frames as the app sends them (DeviceManager), not through the native library
			var server = new EthernetIO(log);
			// accept blocks until a client arrives, so it runs on a background task before the
			// client connects.
			Task<EthernetBridge> accepted = Task.Run(() => new EthernetBridge(log, server.accept(port, 1, null)));
			var client = new EthernetIO(log);
			Assert.True(Net.Connect(client, port));
			var bridge = new EthernetBridge(client);
			EthernetBridge device = Net.Within(accepted);
			Task answered = Net.AnswerBirth(device, 4321, 17);

			// Sends the request and waits for the device's response, which AnswerBirth supplies
			// concurrently.
			BinHeader response = bridge.putBinRequest<BinBirth>(bridge.getGetBinHeader(new BinBirth(), IMessageType.MESSAGE_SENDING), typeof(BinBirth));
			Assert.True(answered.Wait(TimeSpan.FromSeconds(20)));
			Assert.NotNull(response);
			var birth = response.getContent<BinBirth>();
			// These are the values AnswerBirth was given and its fixed MAC address and class.
			Assert.Equal(new int?[] { 4321, 0x00A1B2C3, 17, 4 }, new[] { birth.DeviceID, birth.MacAddress, birth.FirmwareVersion, birth.DeviceClass });
			Assert.Equal(new DateTime(2025, 1, 2, 3, 4, 5), birth.SenderTime);
			Assert.True(response.ResponseSuccess);
			// A binary message of a concrete kind is wrapped in its header, then in a transport message.
			var transport = Assert.IsType<GalviNia.message.tcp.TcpTransportMessage>(bridge.newTcpRequest<BinMessage, BinHeader>(new BinBirth()).Message);
			Assert.IsType<BinBirth>(Assert.IsType<BinHeader>(transport.Message).Message);
			client.close();
			server.close();
		}

		[Fact]
		public void FileTransferClientSendsAFileTheBridgeTakes()
		{
			using var root = new TempFolder();
			// 70000 bytes following i × 31 mod 251, so a shifted or truncated transfer would not
			// compare equal.
			byte[] contents = Enumerable.Range(0, 70000).Select(i => (byte) (i * 31 % 251)).ToArray();
			string source = Path.Combine(root.Path, "source.bin");
			File.WriteAllBytes(source, contents);

			int port = Net.FreePort();
			var serverLog = new Logger(0x40000, "FileTransferServer");
			ServiceContext.ContextPath = root.Path; // after the first Logger, whose type initializer applies the default policy
			var eth = new EthernetIO(serverLog);
			// takeFile runs in the background and yields the received file once the client's
			// putFile completes.
			Task<AFile> taken = Task.Run(() => new FileTransferBridge(new EthernetBridge(serverLog, (TcpSocketClient) eth.accept(port, 1000, null)), serverLog).takeFile());

			var clientLog = new Logger(0x40000, "FileTransferClient");
			var client = new EthernetIO(clientLog);
			Assert.True(Net.Connect(client, port));
			Assert.True(new FileTransferBridge(new EthernetBridge(client), clientLog).putFile(new AFile(source), 1, null));
			// Allowed 60 s instead of the default 20 for the larger transfer.
			AFile file = Net.Within(taken, 60);
			Assert.NotNull(file);
			// The received file is written under the ContextPath set above.
			Assert.StartsWith(root.Path, file.Path);
			Assert.Equal(contents, File.ReadAllBytes(file.Path));
			client.close();
			eth.close();
		}

		[Fact]
		public void BluetoothIOExchangesABirthWithATcpPeer()
		{
			int port = Net.FreePort();
			var log = new Logger(4096, "BleTest");
			ServiceContext.BinNative = false;
			var peer = new EthernetIO(log);
			Task<EthernetBridge> accepted = Task.Run(() => new EthernetBridge(log, peer.accept(port, 1, null)));
			string previous = Environment.GetEnvironmentVariable("FIDO_BLE_DEVICES");
			Environment.SetEnvironmentVariable("FIDO_BLE_DEVICES", "FIDO-T002=127.0.0.1:" + port);
			try
			{
				var io = new BluetoothIO(CrossBluetoothLE.Current.Adapter, log);
				// Single requires exactly one discovered device with that name.
				var found = io.discoveryDevices().Single(d => d.Name == "FIDO-T002");
				Assert.True(io.open(found, false));
				var bridge = new BluetoothBridge(io);
				Task answered = Net.AnswerBirth(Net.Within(accepted), 99, 3);
				BinHeader response = bridge.putBinRequest<BinBirth>(bridge.getGetBinHeader(new BinBirth(), IMessageType.MESSAGE_SENDING), typeof(BinBirth));
				Assert.True(answered.Wait(TimeSpan.FromSeconds(20)));
				Assert.NotNull(response);
				Assert.Equal(new int?[] { 99, 3 }, new[] { response.getContent<BinBirth>().DeviceID, response.getContent<BinBirth>().FirmwareVersion });
				io.close();
			}
			finally
			{
				Environment.SetEnvironmentVariable("FIDO_BLE_DEVICES", previous);
				peer.close();
			}
		}
	}
}
