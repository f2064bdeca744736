/*
 * Drives device tests over a BLE link. doExecute scans for devices, connects to the first one
 * found, and then runs either the pressure-device configuration read or the testBase0 chain,
 * chosen by a fixed flag. The chain sends raw bytes and then runs the smart-monitor,
 * device-configuration, sampler-configuration and server-connection steps. It stops at the first
 * failure and reports progress 10, 20, 30 and 100 through listener. Binary requests are built with
 * newBinRequest, given a GET or SET modifier and sent with putBinRequest. Other helpers cover hex
 * parsing, encode/decode round trips, a file export and firmware loading.
 */
using System;
using FidoUniversal.ui;
using FidoUniversal.core.operation.show;
using GalviNia.logger;
using TorneLor.io;
using GalviNia.io;
using GalviNia.io.ble;
using System.Diagnostics;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.action.gateway;
using GalviNia.io.ethernet;
using GalviNia.message.tcp;
using GalviNia.gateway;
using GalviNia.service;
using System.Collections.Generic;
using Xamarin.Forms;
using FidoUniversal.db;
using GalviNia.message.txt;
using GalviNia.message;
using TorneLor.utility;
using GalviNia.message.common;
using GalviNia.device;
using FidoUniversal.core.device;
using GalviNia.encode;

namespace FidoUniversal.core.operation.test
{
	public class GalviNiaTest : ShowOperation
	{
		/// <summary>
		/// Debug logger shared by the configuration senders and the server-connection event
		/// callback.
		/// </summary>
		private Logger logger;

		public GalviNiaTest (CoreContext context, ViewDescriptor descriptor) : base (context, descriptor, false)
		{
			logger = new Logger ("GalviNiaTest");
		}

		/// <summary>
		/// Returns false when no BLE device was found or connected, or when the selected test
		/// fails. testMN is fixed true, so the pressure-device path is the one taken.
		/// </summary>
		protected override bool doExecute ()
		{
			bool testMN = true;
			bool connected = connectDevice();
			if (connected) {
				// Bridge of the device that StartBleCommunication made current inside
				// connectDevice.
				GalviNia.io.IDeviceBridge ioBridge = context.deviceManager.currentDevice.bridge;
				if (testMN)
					connected = testPressureDevice(ioBridge);
				else
					connected = testBase0 (ioBridge);
			}
			return connected;
		}

		/// <summary>
		/// Each pair of hex characters becomes one byte, so "0A1F" gives {0x0A, 0x1F}. The input
		/// must have even length: for "ABC" the array has length 1, and Substring(2, 2) throws
		/// ArgumentOutOfRangeException. Non-hex characters make Convert.ToByte throw
		/// FormatException.
		/// </summary>
		public static byte [] StringToByteArray(String hex)
		{
			var numberChars = hex.Length;
			var bytes = new byte[numberChars / 2];
			for (int i = 0; i < numberChars; i += 2)
				bytes[i / 2] = Convert.ToByte (hex.Substring(i, 2), 16);
			return bytes;
		}

		/// <summary>
		/// Writes 500 identical lines through FileWriter to test.da1.zip under EXPORT/test. It then
		/// moves the file into the directory holding the TEST-D database as newName.zip and shares
		/// it from there.
		/// </summary>
		private void testZip() {
			List <string> l1 = new List<string> ();
			for (int i = 0; i < 500; i++)
				l1.Add ("prova");
			AFile d = new AFile("EXPORT","test");
			d.mkdirs ();
			AFile f = new AFile (d, "test.da1.zip");
			new FileWriter (f.AbsolutePath, l1, false, true).execute ();
			// Result and Wait block the calling thread on the PCLStorage async calls.
			PCLStorage.IFile file = PCLStorage.FileSystem.Current.GetFileFromPathAsync (f.AbsolutePath).Result;
			string pathToNewFolder = DependencyService.Get<ISQLiteDatabase> ().getDBAbsolutePath ("TEST-D");
			// Cuts the path at the last '/', so "/data/db/TEST-D.db" becomes
			// "/data/db/newName.zip". A path with no '/' gives pos -1, and Substring throws.
			int pos = pathToNewFolder.LastIndexOf ("/");
			pathToNewFolder = pathToNewFolder.Substring(0,pos);
			pathToNewFolder += "/newName.zip";
			file.MoveAsync(pathToNewFolder).Wait();
			Plugin.ShareFile.CrossShareFile.Current.ShareLocalFile(pathToNewFolder, "",null);
		}

		/// <summary>
		/// Converts the hex text to bytes, Base128-decodes them and decodes the result as a
		/// BinHeader using MessageUtility16 inside a stopwatch window. It then pulls the payload
		/// out as BinTrackMeasure.
		/// </summary>
		public void testBase2() {
			String s = "0220602a7c3a772620203c60802021702020203f9020202020202020203020222228628190915020312564218280239e2028628191486870312563827160208420392020202024207020602230785c4a323420206020227c2b207020394d72324c20602030202020202020202029213c202020202f9f9d9e7c679e73396f45592f9d46533e68242020202020202020202095507f9d262f9f90819f9d6c3f9f59639f8e385f9f93279f6d509f9a562f9f3c819f978c3f9f85639f9e785f9c83279f48509f97662f9f3a819f9a6c3f9e9d639f9b385f982b299f8e509f9b362f9e9c819f9c8c3f9e4d639f8b385f9e8b279f95507f9c762f9e70819f956c3f9e75639f82785f9c73279f70509f9a762f9f30819f904c3f9e75639f95785f9d53279f69509f9056339f34819f9c4c3f9e99639f7e385f9c2b279f66509f97962f9f3a819f956c3f9e99639f97385f9e73279f8f509f97662f9f78819f926c3f9c49649f85385f9b6b279f8f509f9a862f9f26819f946c3f9e39639f97385f9d3b279f21513f9b862f9f6c819f904c3f9e35639f97785f9c73279f8a509f9d362f9f76819f996c3f9d99639f7d785f9c8b279f81509f9f462f9e34825f964c3f9f49639f6e785f989b299f6a509f9c962f9f20819f824c479f55639f96785f9e23279f83509f9d762f9f82819f9e4c3f9f39639f9f785f9e7b279f94509f9d762f9f8a819f994c3f9f61639f95385f9f6b279f91509f9056339f36819f968c3f9e5d639f79785f9b73279f6e509f98362f9f4a819f8b8c3f9e21639f7c785f9b4b279f48509f93462f9e68819f974c3f9c75639f70385f9a9b279f4c509f97962b9e44819f916c3f9c95639f9a784f9b5b279f54509f9a262f9f26819f8c4c3f9d95639f78385f9b5b279f5a509f93262f9f28819f934c379c35649f89385f9f4b279f8b509f9a962f9f9a819f802c479f4d639f99385f9d9b279f9a509f9e662f9f6a819f9e2c3f9e91639f92385f9f6b279f91509f9c362f9e24825f9c8c3f9e4d639f94385f9f2b279f91509f9b362f9e84819f938c3f9e2d639f99785f9f7b279f95509f9d262f9f24819f9e8c3f9f5d639f8d385f9c53279f91509f9d262f9f34819f9a8c3f9e61639f61785f9e4b279f8c509f9e262f9e72819f908c3f9e75639f8d785f9d63279f40509f99462f9e7a819f9b6c3f9d59639f74785f9d73279f57509f9d862b9f54819f8d4c3f9e39639f75785f9b93279f41509f96562f9e70819f8d4c3f9e69639f7f385f9c43279f85509f97662f9e9a819f998c3f9d89639f6a785f9a23279f4a509f95462f9e8c819f8e4c3f9d95639f71785f9a53279f65509f96562f9f9c815f8c2c3f9d25639f6c385f9c4b279f71509f97762f9f30819f908c3f9d25639f76385f9c23279f7e509f95662f9f6e815f872c3f9d95639f79385f9c7b279f6f509f99362f9f2a819f976c3f9f69639f8c385f9c9b279f68509f9d462f9f62819f9f4c3f9c3d649f9c785f994b279f7a509f9136339f76819f9d8c3f9f5d639f91385f9c9b279f6f509f9b962f9f5e819f8a6c3f9d85639f7e385f9d4b279f70509f96862f9e7c819f838c3f9d7d639f83385f9a63279f57509f92962f9e32819f8f2c3f9c91639f7d785f9d73279f5a509f9e662f9f46819f982c3f9e45639f92385f9d5b279f6c509f97862f9f88819f9d4c3f9e9d639f8b785f9a93279f73509f99362f9f38819f946c3f9e25639f6920645c29949403";
			byte[] b = new Base128 ().Base128Decoding (StringToByteArray(s));
			Stopwatch sw = new Stopwatch();
			sw.Start();
			BinHeader bin = new Logger ("DecodeTest").assertDecodingBin<BinHeader, BinMessage> (b, typeof(BinHeader), new MessageUtility16());
			sw.Stop();
			bin.getContent<BinTrackMeasure>();
		}
		
		/// <summary>
		/// Text-message round trip: a TxtActivity with start and stop set to now is encoded through
		/// assertEncoding and the produced string is decoded again with the default message
		/// utility. The root directories are prepared first.
		/// </summary>
		public void testBase() {
			FileSystem.getActivityRoot((int?) 1, true);
			context.FileSystem.makeRootDir((int?) 3);

			Logger logger = new Logger ("EncodeTest");
			TxtHeader header = new TxtHeader ();
			TxtActivity txtActivity = new TxtActivity ();
			txtActivity.ActivityDateTimeStart = DateTime.Now;
			txtActivity.ActivityDateTimeStop = DateTime.Now;
			header.Message = txtActivity;
			string s = logger.assertEncoding<TxtHeader, TxtMessage> (header, null);
			string txtTest = header.MessageAsText;
			logger.assertDecoding<TxtHeader, TxtMessage> (s, typeof(TxtHeader), MessageUtilityFactory.DefaultMessageUtility);
		}
		
		/// <summary>
		/// Each step runs only if the previous one succeeded, and progress rises only on success,
		/// so the last reported value shows how far the chain got. testTrack runs first regardless
		/// and does not affect ret.
		/// </summary>
		public bool testBase0(GalviNia.io.IDeviceBridge bridge) {
			bool ret = false;
			testTrack(bridge);
			ret = testSmartMonitor (bridge);
			if (ret) 
				this.listener.onProgress (1, 1, "", 10);
			if (ret) {
				ret = testDeviceConfiguration (bridge);
				if (ret)
					this.listener.onProgress (1, 1, "", 20);
			}
			if (ret) {
				ret = testSamplerConfiguration (bridge);
				if (ret)
					this.listener.onProgress (1, 1, "", 30);
			}
			if (ret) {
				ret = testServerConnection (bridge);
				if (ret)
					this.listener.onProgress (1, 1, "", 100);
			}
			return ret;
		}

		/// <summary>
		/// Only the first scanned device is used. Its bridgeEnabled flag is cleared before
		/// StartBleCommunication is called. An empty or null scan result returns false without
		/// trying to connect.
		/// </summary>
		private bool connectDevice() {
			bool connected = false;
			IList<FidoUniversal.domain.js.SimpleDevice> bleDevices = context.deviceManager.ScanBleDevices(4000);
			if (bleDevices != null && bleDevices.Count > 0) {
				bleDevices [0].bridgeEnabled = false;
				connected = context.deviceManager.StartBleCommunication(bleDevices [0]);
			}

			return connected;
		}

		private bool testSmartMonitor(GalviNia.io.IDeviceBridge bridge) {
			bool goodRequest = false;
			BinDeviceSmartMonitor smartMonitor = new BinDeviceSmartMonitor ();
			smartMonitor.blow ();
			// Request built for smart monitor with GET; success needs a non-null reply whose
			// ResponseSuccess is set.
			BinHeader binHeader = bridge.newBinRequest (1, smartMonitor);
			binHeader.Modifier = IModifier.MODIFIER_GET;
			BinHeader binHeader1 = bridge.putBinRequest<BinDeviceSmartMonitor> (binHeader, typeof(BinDeviceSmartMonitor));
			if (binHeader1 != null && binHeader1.ResponseSuccess)
				goodRequest = true;
			return goodRequest;
		}

		/// <summary>
		/// Builds a DeviceConfiguration from the current device info after the app configuration
		/// has filled both it and its modem section. Fixed values: StatusMask -1, OperativeMode 1,
		/// ActivationDynamicModule 150 and ActivationDynamicDelay 120. Sent with SET, it counts as
		/// successful only when the reply succeeds and carries a message.
		/// </summary>
		private bool testDeviceConfiguration(GalviNia.io.IDeviceBridge bridge) {
			bool goodRequest = false;

			FidoUniversal.domain.FidoDeviceConfiguration info = context.deviceManager.GetCurrentDeviceInfo();
			context.configuration.FillDeviceConfiguration(info);
			context.configuration.FillModemConfiguration(info.ModemConfiguration);
			FidoUniversal.domain.FidoDeviceModemConfiguration modemConfiguration = info.ModemConfiguration;
			DeviceConfiguration deviceConfiguration = new DeviceConfiguration();
			deviceConfiguration.StatusMask = -1;
			deviceConfiguration.FrequencyMode = info.FrequencyMode;
			deviceConfiguration.OperativeMode = 1;
			deviceConfiguration.ActivationFrequency = modemConfiguration.ActivationFrequency;
			deviceConfiguration.ActivationShortRetryCount = modemConfiguration.ActivationShortRetryCount;
			deviceConfiguration.ActivationShortRetryDelay = modemConfiguration.ActivationShortRetryDelay;
			deviceConfiguration.ActivationLongRetryCount = modemConfiguration.ActivationLongRetryCount;
			deviceConfiguration.ActivationLongRetryDelay = modemConfiguration.ActivationLongRetryDelay;
			deviceConfiguration.ActivationTimeout = modemConfiguration.ActivationTimeout;			
			deviceConfiguration.GsmPhone1 = modemConfiguration.GsmPhone1;
			deviceConfiguration.GsmPhone2 = modemConfiguration.GsmPhone2;
			deviceConfiguration.GsmPhone3 = modemConfiguration.GsmPhone3;
			deviceConfiguration.StatusMask = -1;
			deviceConfiguration.FrequencyMode = info.FrequencyMode;
			deviceConfiguration.SmscPhone = modemConfiguration.SmscPhone;
			deviceConfiguration.SmsPhone1 = modemConfiguration.SmsPhone1;
			deviceConfiguration.SmsPhone2 = modemConfiguration.SmsPhone2;
			deviceConfiguration.SmsPhone3 = modemConfiguration.SmsPhone3;
			deviceConfiguration.CycleOn = info.CycleOn;
			deviceConfiguration.CycleOff = info.CycleOff;
			deviceConfiguration.ActivationMode = modemConfiguration.ActivationMode;
			deviceConfiguration.ActivationDynamicModule = 150;
			deviceConfiguration.ActivationDynamicDelay = 120;
			deviceConfiguration.PrivateApnAddress = modemConfiguration.PrivateApnAddress;
			deviceConfiguration.PrivateApnUsername = modemConfiguration.PrivateApnUsername;
			deviceConfiguration.PrivateApnPassword = modemConfiguration.PrivateApnPassword;
			deviceConfiguration.PrivateServer1 = modemConfiguration.PrivateServer1;
			deviceConfiguration.PrivateServer2 = modemConfiguration.PrivateServer2;
			deviceConfiguration.PrivateServer3 = modemConfiguration.PrivateServer3;
			deviceConfiguration.PublicApnAddress = modemConfiguration.PublicApnAddress;
			deviceConfiguration.PublicApnUsername = modemConfiguration.PublicApnUsername;
			deviceConfiguration.PublicApnPassword = modemConfiguration.PublicApnPassword;
			deviceConfiguration.PublicServer1 = modemConfiguration.PublicServer1;
			deviceConfiguration.PublicServer2 = modemConfiguration.PublicServer2;
			deviceConfiguration.PublicServer3 = modemConfiguration.PublicServer3;
			BinDeviceConfiguration binDeviceConfiguration = new BinDeviceConfiguration ();
			binDeviceConfiguration.Configuration = deviceConfiguration;
			binDeviceConfiguration.blow ();

			logger.debug ("SENDING DEVICE-CONFIGURATION");
			BinHeader binHeader = this.putRequest<BinDeviceConfiguration> (binDeviceConfiguration, IModifier.MODIFIER_SET, bridge);
			if (binHeader != null && binHeader.ResponseSuccess && binHeader.Message != null) 
				goodRequest = true;

			return goodRequest;
		}

		public bool testPressureDevice(GalviNia.io.IDeviceBridge bridge) {
			bool connected = false;
			// A null configuration, meaning no usable reply, leaves the result false and reports
			// no progress.
			if(testPressureDeviceConfiguration(bridge) != null) {
				connected = true;
				this.listener.onProgress (1, 1, "", 10);
			}
			return connected;
		}

		/// <summary>
		/// Asks PressureDeviceCommunication for a configuration GET request, passing 4123, a log
		/// label and true. It returns the BinDeviceConfiguration extracted from the reply header.
		/// </summary>
		private BinDeviceConfiguration testPressureDeviceConfiguration(GalviNia.io.IDeviceBridge bridge) {

			PressureDeviceCommunication pressureDeviceCommunication = new PressureDeviceCommunication (context);
			BinDeviceConfiguration configuration = pressureDeviceCommunication.newGetBinDeviceConfiguration ();
			BinHeader binHeader = pressureDeviceCommunication.putBinRequest<BinDeviceConfiguration> (IModifier.MODIFIER_GET, configuration, 4123, "DEVICE-CONFIGURATION", true);
			return pressureDeviceCommunication.getBinMessage<BinDeviceConfiguration> (binHeader);
		}

		/// <summary>
		/// Sends a sampler configuration populated by blow(true) with SET. Success needs a
		/// successful reply that carries a message.
		/// </summary>
		private bool testSamplerConfiguration(GalviNia.io.IDeviceBridge bridge) {
			bool goodRequest = false;
			BinSamplerConfiguration binSamplerConfiguration = null;
			binSamplerConfiguration = new BinSamplerConfiguration ();
			binSamplerConfiguration.blow (true);
			logger.debug ("SENDING SAMPLER-CONFIGURATION");
			BinHeader binHeader = this.putRequest<BinSamplerConfiguration> (binSamplerConfiguration, IModifier.MODIFIER_SET, bridge);
			if (binHeader != null && binHeader.ResponseSuccess && binHeader.Message != null) 
				goodRequest = true;
			return goodRequest;
		}

		/// <summary>
		/// Shared send helper: wraps message in a new request header with 1 as first argument,
		/// applies the modifier, then sends it with M's runtime type so the reply is decoded as M.
		/// </summary>
		private BinHeader putRequest<M>(M message, int? modifier, GalviNia.io.IDeviceBridge bridge) where M:BinMessage {
			Type class1 = typeof(M);
			BinHeader binHeader = bridge.newBinRequest (1, message);
			binHeader.Modifier = modifier;
			return bridge.putBinRequest<M> (binHeader, class1);
		}

		/// <summary>
		/// Returns putServerConnection's result. The callback only logs each event's
		/// ConnectionStatus and Success.
		/// </summary>
		private bool testServerConnection(GalviNia.io.IDeviceBridge bridge) {

			System.Threading.CancellationTokenSource tokenSource = new System.Threading.CancellationTokenSource ();
			return context.deviceManager.currentDevice.putServerConnection (tokenSource.Token, delegate(DeviceConnectionEventArgs deviceConnectionEventArgs1) {
				logger.debug("ON EVENT {0}, {1}", deviceConnectionEventArgs1.ConnectionStatus, deviceConnectionEventArgs1.Success);
			});
		}

		/// <summary>
		/// Returns null when the file is missing or the hex parse yields no addresses. The hex
		/// format is chosen from the birth record: ARM devices use setArmHex, others
		/// setMicrochipHex. The file handle is disposed once the address list has been read, and
		/// AddressesSize mirrors the list count.
		/// </summary>
		protected internal virtual BinFirmware getBinFirmware(int? firmwareVersion, AFile firmware, BinBirth birth) {
			if (firmware == null || !firmware.exists()) 
				return null;
			FileIO fileIO = FileSystem.Instance.get(firmware);
			HexReader hexReader = new HexReader (fileIO, false, false);
			if (IDeviceVersion.isArmDevice(birth)) {
				hexReader.setArmHex ();
			} else {
				hexReader.setMicrochipHex ();
			}
			hexReader.execute ();
			List<BinFirmwareAddress> addresses = hexReader.ListAddresses;
			fileIO.dispose ();
			if (addresses == null || addresses.Count == 0)
				return null;
			BinFirmware binFirmware = new BinFirmware () {
				ListAddresses = addresses,
				FirmwareVersion = firmwareVersion,
				AddressesSize = addresses.Count
			};
			return binFirmware;
		}

		/// <summary>
		/// Reads the device birth record with GET, then builds a standalone GatewayFirmware around
		/// a device with id 0. It sets block size 10, reading time 100 and a reading timeout of 10.
		/// It then loads firmware version 100 from a hex file and pushes it through
		/// getPublicResponse. Failures are only logged; the method always returns true.
		/// </summary>
		private bool testFirmwareUpdate(GalviNia.io.IDeviceBridge bridge) {
			BinBirth birth = new BinBirth ();
			birth.blow ();
			BinHeader binHeader = bridge.newBinRequest (1, birth);
			binHeader.Modifier = IModifier.MODIFIER_GET;
			// The birth record from the reply chooses the hex format in getBinFirmware and is
			// passed to the Device built below.
			birth = bridge.putBinRequest<BinBirth> (binHeader, typeof(BinBirth)).getContent<BinBirth>();
			int? firmwareVersion = 100;
			AFile firmware_1 = new AFile ("GalviNia/Extra/FW-1-upgrade.hex");
			Logger logger1 = new Logger ("FidoDeviceCommunication");
			binHeader = new BinHeader ();
			binHeader.DeviceID = 0;
			TcpTransportMessage transportMessage1 = new TcpTransportMessage ();
			transportMessage1.Message = binHeader;
			GalviNia.device.Device device1 = new GalviNia.device.Device ((int?)0, bridge, birth, null);
			GatewayFirmware gatewayFirmware1 = new GatewayFirmware (new GatewayInstance<GalviNia.io.DeviceConnector, GatewayContext> ((int?) 0, null, (GatewayService<GalviNia.io.DeviceConnector,GatewayContext>)null, device1), (TcpHeader)null, null, false);
			gatewayFirmware1.BlockSize = 10;
			gatewayFirmware1.ReadingTime = 100;
			gatewayFirmware1.ResponseOnBurnNotReceived = true;
			if(bridge != null) gatewayFirmware1.MaxReadingTimeout = 10;
			BinFirmware binFirmware = getBinFirmware (firmwareVersion, firmware_1, birth);
			if (binFirmware != null) {
				binHeader.Message = binFirmware;
				// A null public response is treated as a failed update.
				if (gatewayFirmware1.getPublicResponse ((ServiceBridge)null, transportMessage1, device1, logger1) == null) 
					logger1.error("ERRORS UPDATING FIRMWARE");
			} else {
				logger1.error("ERRORS RETRIEVING FIRMWARE");
			}
			return true;
		}

		/// <summary>
		/// Casts the bridge to BluetoothBridge to reach its raw IO, so any other bridge type throws
		/// InvalidCastException. The hex text is parsed the same way as in StringToByteArray. The
		/// bytes are written directly, and the thread then pauses with 90000 passed to
		/// MonitorUtility.sleeping.
		/// </summary>
		private void testTrack(GalviNia.io.IDeviceBridge bridge) {
			BluetoothIO bluetoothIO = ((GalviNia.io.ble.BluetoothBridge)bridge).Communication;
			string s = "0220603e7c3f77262020218020202170202060209020202020202020202820222228628381312020312620408220239e2028628381312020312620408220205820668844759003";
			int numberChars = s.Length;
			var bytes = new byte[numberChars / 2];
			for (int i = 0; i < numberChars; i += 2)
				bytes[i / 2] = Convert.ToByte (s.Substring(i, 2), 16);
			bluetoothIO.putBytes (bytes);
			MonitorUtility.sleeping (90000);
		}
	}
}
