/*
 * Runs the device jobs against an in-process peer that plays a device from text lines. Each test
 * logs a user into a new domain, and most then connect over TCP. The schedule test writes
 * schedules, reads the calendar back, downloads one and checks the measures. Further tests check a
 * firmware update that is stopped and then completed, and a pressure contact request that is then
 * aborted. A separate test checks schedule ordering alone. Each test closes the device and logs
 * out in finally, so the next test can connect again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FidoUniversal.core;
using FidoUniversal.core.operation.async;
using FidoUniversal.domain;
using FidoUniversal.jsLayer;
using GalviNia.io;
using GalviNia.message.bin;
using Newtonsoft.Json.Linq;
using Peers;
using TorneLor.io;
using Xunit;
using static Tests.FidoUniversal.Page;

namespace Tests.FidoUniversal
{
	/// <summary>The operator, firmware and pressure device jobs against the device peer started
	/// in-process on a free port.</summary>
	[Collection("App")]
	public class OperatorTests
	{
		/// <summary>
		/// The lines are written to a temporary file for the peer to read. Its serial number is
		/// 100000 plus the device id, and Start(0) lets it take a free port.
		/// </summary>
		private static DevicePeer StartDevice(int deviceClass, int deviceID, int firmware, params string[] lines)
		{
			string data = Path.GetTempFileName();
			File.WriteAllLines(data, lines);
			DevicePeer device = new DevicePeer(deviceClass, deviceID, 100000 + deviceID, firmware, data);
			device.Start(0);
			return device;
		}

		/// <summary>A user logged in to a new domain.</summary>
		private static CoreContext Login(JsCalls calls)
		{
			CoreContext context = FidoApp.Start();
			Domain domain = FidoAppData.AddDomainUser(context);
			Assert.True(Call(context, calls, "LoginUser", new { domainID = domain.DomainID, username = "anna", password = "secret" }).success);
			return context;
		}

		/// <summary>A user logged in and the device connected over TCP.</summary>
		private static CoreContext Connect(JsCalls calls, DevicePeer device)
		{
			CoreContext context = Login(calls);
			// The connection goes to the peer's own port on the loopback address.
			Assert.True(context.deviceManager.StartEthernetCommunication("127.0.0.1:" + device.Port));
			return context;
		}

		private static void Disconnect(CoreContext context)
		{
			// The device is closed and cleared, so the next test's connect starts from no device.
			context.deviceManager.currentDevice?.Close();
			context.deviceManager.currentDevice = null;
			context.doLogout();
		}

		private static object Schedule(DateTime start, int minutes)
		{
			// The minutes are split into hours and minutes, so 90 gives 1 hour 30.
			return new { scheduleSelected = true, scheduleStartDate = start, scheduleStartTime = start, scheduleDurationHour = minutes / 60, scheduleDurationMinute = minutes % 60 };
		}

		[Fact]
		public void SchedulesWrittenAreTheCalendarTheDeviceHoldsAndADownloadStoresItsPages()
		{
			using DevicePeer device = StartDevice(4, 4821, 700, "battery 3600", "sampler 1 3 -1.125", "sampler 2 16 -0.982",
				"measure 1 -1.105 -1.110 -1.121", "measure 2 0.012 0.015 0.011");
			using var calls = new JsCalls();
			CoreContext context = Connect(calls, device);
			try
			{
				DateTime now = DateTime.Now;
				// Start is the current minute, seconds dropped, less 50 minutes. A 20-minute
				// schedule then ended 30 minutes ago and counts as completed. The one 3 hours
				// later starts 2 hours 10 minutes from now and is still scheduled.
				DateTime past = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddMinutes(-50);
				DateTime later = past.AddHours(3);
				Assert.Equal("main", View(context, calls, 4, null).routeUrl);
				Assert.Equal("op-installation-config", View(context, calls, 5, 7).routeUrl);
				Assert.Equal("op-monitor", View(context, calls, 1, new { firstPointName = "PP-21", cableID = 300, enableAC = true }).routeUrl);
				Assert.Equal("op-schedule-config", View(context, calls, 1, null).routeUrl);
				Message listed = View(context, calls, 1, new[] { Schedule(past, 20), Schedule(later, 90) });
				Assert.Equal("op-list-schedule", listed.routeUrl);

				// The calendar the device holds is the two schedules, with the point and cable written.
				IList<BinMeasureCalendarEvent> calendar = device.Calendar();
				Assert.Equal(new[] { (past, past.AddMinutes(20)), (later, later.AddMinutes(90)) }, calendar.Select(e => (e.Key.BeginDateTime.Value, e.Key.EndDateTime.Value)).ToArray());
				Assert.All(calendar, e => Assert.StartsWith("PP-21##", e.Point));
				// As the device gives them back: the past one completed, the later one only scheduled.
				JToken[] shown = JObject.FromObject(listed.data)["listSchedules"].OrderBy(s => (int)s["scheduleID"]).ToArray();
				// The completed schedule shows status 2 and can be downloaded. The later one shows
				// status 1 and cannot.
				Assert.Equal(new[] { (2, true), (1, false) }, shown.Select(s => ((int)s["scheduleStatus"], (bool)s["toDownload"])).ToArray());
				JToken pending = JObject.FromObject(Call(context, calls, "CheckSchedulesOnProgress", 301).data)["Item4"].Single();
				Assert.Equal(later, (DateTime)pending["scheduleStartTime"]);
				Assert.Equal("main", View(context, calls, 1, null).routeUrl);

				// Action 8 downloads the completed schedule: its measures are what the pages carry.
				Assert.Equal("op-monitor", View(context, calls, 5, 8).routeUrl);
				Assert.Equal("op-list-schedule", View(context, calls, 1, null).routeUrl);
				// A calendar request runs on the connected device before the completed schedule is
				// picked for download.
				new ScheduleRequest(context, context.deviceManager.currentDevice).execute();
				Assert.Equal("download-progress", View(context, calls, 1, new[] { new { scheduleID = (int)shown[0]["scheduleID"], scheduleSelected = true } }).routeUrl);
				// The download runs in the background. Status is polled every 100 ms for up to 20
				// s until it reaches 2.
				DateTime end = DateTime.Now.AddSeconds(20);
				while (context.currentAction.MeasureDownloadStatus < 2 && DateTime.Now < end)
					System.Threading.Thread.Sleep(100);
				Assert.Equal(2, context.currentAction.MeasureDownloadStatus);
				Message measures = View(context, calls, 1, null);
				Assert.Equal("op-list-measure", measures.routeUrl);
				JToken[] downloaded = JObject.FromObject(measures.data)["listMeasures"].Where(m => m["measureAvg"].Type != JTokenType.Null).ToArray();
				// Sampler 1 read -1.105, -1.110 and -1.121, which gives min -1.121, average -3.336
				// / 3 = -1.112 and max -1.105. Sampler 2 averages 0.038 / 3, which rounds to
				// 0.013.
				Assert.Equal(new[] { (-1.121, -1.112, -1.105), (0.011, 0.013, 0.015) }, downloaded.Select(m => ((double)m["measureMin"], Math.Round((double)m["measureAvg"], 3), (double)m["measureMax"])).ToArray());
				// After the download, the device holds the downloaded schedule as confirmed.
				Assert.True(device.Calendar().Single(e => e.Index == (int)shown[0]["scheduleID"]).Confirmed);

				// DeleteListMeasures keeps the measures not picked.
				int picked = (int)downloaded[0]["measureID"];
				// Only the measure marked as selected is deleted. The other one stays in the list
				// with status 0.
				Assert.True(Call(context, calls, "DeleteListMeasures", new[] { new { measureID = picked, measureSelected = true }, new { measureID = (int)downloaded[1]["measureID"], measureSelected = false } }).success);
				List<FidoMeasure> kept = context.domainDatabaseManager.listFidoMeasures(new FidoMeasure { StatusID = 0 });
				Assert.DoesNotContain(kept, m => m.MeasureID == picked);
				Assert.Contains(kept, m => m.MeasureID == (int)downloaded[1]["measureID"]);
				View(context, calls, 4, null);
			}
			finally
			{
				Disconnect(context);
			}
		}

		[Fact]
		public void SchedulesSortInProgressFirstThenScheduledThenCompletedEachByStart()
		{
			var t = new DateTime(2024, 5, 1, 10, 0, 0);
			var running = new ScheduleEvent { FromDateTime = t.AddHours(2), OnProgress = true, Scheduled = true };
			var runningOnly = new ScheduleEvent { FromDateTime = t.AddHours(1), OnProgress = true };
			var late = new ScheduleEvent { FromDateTime = t.AddHours(3), Scheduled = true, Confirmed = true };
			var early = new ScheduleEvent { FromDateTime = t, Scheduled = true };
			var done = new ScheduleEvent { FromDateTime = t.AddHours(-1), Completed = true, Confirmed = true };
			// When both schedules are in progress, the one that starts first sorts first, whether
			// or not it is also scheduled.
			Assert.Equal((-1, 1), (runningOnly.CompareTo(running), running.CompareTo(runningOnly)));
			// The confirmed flag does not move a scheduled event ahead, so the earlier start sorts
			// first.
			Assert.Equal((-1, 1), (early.CompareTo(late), late.CompareTo(early)));
			var list = new List<ScheduleEvent> { done, late, running, early, runningOnly };
			list.Sort();
			// Events in progress come first, then scheduled ones, then completed ones, each group
			// ordered by start.
			Assert.Equal(new[] { runningOnly, running, early, late, done }, list);
		}

		[Fact]
		public void FirmwareUpdateMovesTheDeviceToTheNewVersionAndAStopLeavesItOnTheOld()
		{
			using DevicePeer device = StartDevice(4, 4822, 700, "battery 3600", "boardRevision 1");
			using var calls = new JsCalls();
			CoreContext context = Login(calls);
			// The old value is kept so that finally can restore it for later tests.
			string ble = Environment.GetEnvironmentVariable("FIDO_BLE_DEVICES");
			// The variable maps the device name to the peer's TCP address, so the BLE scan reaches
			// it.
			Environment.SetEnvironmentVariable("FIDO_BLE_DEVICES", "G2-4822=127.0.0.1:" + device.Port);
			try
			{
				// A 30-page image (one record every 0x200 bytes) of version 710 for class 4, stored as the cloud sync stores it.
				string name = "G2O-710-" + Guid.NewGuid().ToString("N") + ".hex";
				FileSystem.Extra.mkdirs();
				using (StreamWriter hex = new StreamWriter(new AFile(FileSystem.Extra, name).OpenFile(true)))
				{
					hex.WriteLine(":020000041D00DD");
					for (int page = 0; page < 30; page++)
					{
						// Byte count 16, address high byte page * 2 with low byte 0, record type
						// 0, then 16 bytes of the page number. Page 3 gets address 0x0600.
						byte[] record = new byte[] { 16, (byte)(page * 2), 0, 0 }.Concat(Enumerable.Repeat((byte)page, 16)).ToArray();
						// The last byte is the Intel HEX checksum: the low byte of the negated sum
						// of the record bytes.
						hex.WriteLine(":" + BitConverter.ToString(record).Replace("-", "") + ((-record.Sum(b => b)) & 255).ToString("X2"));
					}
					hex.WriteLine(":00000001FF");
				}
				Firmware firmware = new Firmware { FirmwareID = new Random().Next(1000, int.MaxValue), FirmwareVersion = 710, DeviceClass = 4, DeviceClassMask = 0, DeviceCustomization = 0, BoardRevision = 1, DomainID = -1, FirmwareFile = name, ReleaseDate = DateTime.Today };
				Assert.True(context.mainDatabaseManager.insertItem(firmware));
				Assert.True(Call(context, calls, "ScanDevices", new { bleScan = true, autoconnect = true }).success);
				Assert.Equal("main", View(context, calls, 4, null).routeUrl);
				JObject offered = JObject.FromObject(View(context, calls, 5, 9).data);
				// The device offers version 700 with updateNecessity 1, pointing at the stored
				// firmware.
				Assert.Equal((700, 1, firmware.FirmwareID.Value), ((int)offered["fwVersion"], (int)offered["updateNecessity"], (int)offered["updateID"]));

				Call(context, calls, "StartDeviceFirmwareUpdate", firmware.FirmwareID);
				// The stop is sent only after a progress step above 0, so it hits an update that
				// is already running.
				calls.Next("notifyAsync", m => m.asyncFunctionName == "onFirmwareUpdateProgress" && (int)JObject.FromObject(m.data)["progressData"]["currentStep"] > 0);
				Assert.True(Call(context, calls, "StopDeviceFirmwareUpdate", 0).success);
				Message stopped = calls.Next("notifyAsync", m => m.asyncFunctionName == "onFirmwareUpdateProgress" && (int)JObject.FromObject(m.data)["statusCode"] > 3);
				// Status codes above 3 end the update. A stop ends it with 6 and leaves the device
				// on 700.
				Assert.Equal(6, (int)JObject.FromObject(stopped.data)["statusCode"]);
				Assert.Equal(700, device.FirmwareVersion);

				Call(context, calls, "StartDeviceFirmwareUpdate", firmware.FirmwareID);
				Message updated = calls.Next("notifyAsync", m => m.asyncFunctionName == "onFirmwareUpdateProgress" && (int)JObject.FromObject(m.data)["statusCode"] > 3);
				// An update left to finish ends with status 4 and puts the device on 710.
				Assert.Equal((4, 710), ((int)JObject.FromObject(updated.data)["statusCode"], (int)JObject.FromObject(updated.data)["firmwareVersion"]));
				Assert.Equal(710, device.FirmwareVersion);

			}
			finally
			{
				// The variable is restored even when an assert fails.
				Environment.SetEnvironmentVariable("FIDO_BLE_DEVICES", ble);
				Disconnect(context);
			}
		}

		[Fact]
		public void PressureContactRequestFillsItsContainerFromTheDevice()
		{
			using DevicePeer device = StartDevice(8, 4823, 300, "battery 3550", "pressure 1 0 1001 PT-IN 4.250", "pressure 3 5 1003 PS-OUT 3.980");
			using var calls = new JsCalls();
			CoreContext context = Connect(calls, device);
			try
			{
				Assert.Equal("main", View(context, calls, 4, null).routeUrl);
				// Action 17 starts the pressure contact request on the connected device.
				Send(context, 5, 17);
				// The test waits for requestState 2 before reading the filled container.
				Message contact = calls.Next("notifyAsync", m => m.asyncFunctionName == "onDeviceConfigurationRequest" && (int)JObject.FromObject(m.data)["status"]["requestState"] == 2);
				JObject monitor = (JObject)JObject.FromObject(contact.data)["monitor"];
				Assert.Equal(3550, (int)monitor["battery"]);
				// The samplers are ordered by register address, and their values are rounded
				// before comparing.
				Assert.Equal(new[] { (1001, "PT-IN", 4.25), (1003, "PS-OUT", 3.98) }, monitor["listPreasureSamplers"].Select(s => ((int)s["registerAddress"], (string)s["operatorCode"], Math.Round((double)s["samplerValue"], 3))).OrderBy(s => s.Item1).ToArray());

				// An abort stops the request still running: the steps after it are not taken.
				var request = new DevicePressureContactRequest(context, context.deviceManager.currentDevice);
				// The request is made the current async operation, so going back to main aborts
				// it. Executing it afterwards leaves the monitor unfilled.
				context.deviceManager.currentAsyncOperation = request;
				Assert.Equal("main", View(context, calls, 4, null).routeUrl);
				request.execute();
				Assert.Null(request.contactContainer.monitor);
			}
			finally
			{
				Disconnect(context);
			}
		}
	}
}
