using System;
using System.IO;
using System.Linq;
using FidoUniversal.core;
using FidoUniversal.domain;
using FidoUniversal.jsLayer;
using GalviNia.message.bin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Peers;
using Xunit;

namespace Tests.FidoUniversal
{
	/// <summary>The app's device jobs against the device peer started in-process on a free port.</summary>
	[Collection("App")]
	public class DeviceTests
	{
		private static int requestId = 5000;

		private static Message Call(CoreContext context, JsCalls calls, string operation, object data)
		{
			int id = ++requestId;
			string json = JsonConvert.SerializeObject(new { operationMode = 3, operationName = operation, requestId = id, data });
			Assert.True(context.viewController.WebView.InvokeCallback("jsCall", json));
			return calls.Next("notifyCallback", m => m.requestId == id);
		}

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

			Message found = Call(context, calls, "ScanDevices", new { bleScan = false, url = "127.0.0.1:" + device.Port, autoconnect = false });
			Assert.True(found.success);
			JToken listed = JArray.FromObject(found.data).Single();
			Assert.Equal(("G2-4711", 4711), ((string)listed["deviceName"], (int)listed["deviceID"]));

			Message none = Call(context, calls, "ScanDevices", new { bleScan = false, url = "127.0.0.1:" + Tests.Protocol.Net.FreePort(), autoconnect = false });
			Assert.False(none.success);
			Assert.Null(none.data);
		}

		[Fact]
		public void DeviceHoldsWhatTheAppSetsAndMonitorsItsValues()
		{
			CoreContext context = FidoApp.Start();
			using DevicePeer device = StartDevice(1, 4712);
			Assert.True(context.deviceManager.StartEthernetCommunication("127.0.0.1:" + device.Port));
			var communication = context.deviceManager.currentDevice;
			try
			{
				DeviceMonitor monitor = communication.getLatestMonitor();
				Assert.Equal(3600, monitor.battery);
				Assert.Equal(new[] { (1, -1.125), (2, -0.982) }, monitor.listSamplers.Select(s => (s.samplerID, s.measureAvg ?? 0)).ToArray());

				// User data is read back and compared with what was written.
				Assert.True(communication.putUserData("INSTALLATION 42"));
				Assert.Equal("INSTALLATION 42", device.Held<BinUserData>().Data);

				// The on/off tuning read back is what the device holds of the one written.
				var onOff = new FidoOnOffConfiguration { Active = true, CycleOn = 20, CycleOff = 5, SwitchOffSampleDelay = 300, SampleLength = 50 };
				Assert.True(communication.putOnOffConfiguration(onOff, communication.GetCurrentDevice()));
				FidoOnOffConfiguration read = communication.putOnOffConfigurationRequest();
				Assert.Equal((true, 0, 5, 300, 50), (read.Active, read.CycleOn, read.CycleOff, read.SwitchOffSampleDelay, read.SampleLength));
			}
			finally
			{
				communication.Close();
				context.deviceManager.currentDevice = null;
			}
		}
	}
}
