/*
 * Queries the device for its smart monitor snapshot, logs it, and turns it into activity and
 * history records. putRequest first fetches the snapshot through getDeviceSmartMonitor and stops
 * if that yields null. It then pushes a TxtActivityDevice with battery, signal, restart and status
 * data, and writes text history lines for the summary, each active sampler, GPS status and machine
 * registers. When the constructor flag createHistory is set, pushDeviceHistory also emits numeric
 * TxtActivityDeviceHistory records. Those records share one timestamp and are built by helpers
 * that append to a common list.
 */
using System;
using System.Collections.Generic;
using TorneLor.utility;
using TorneLor.utils;
using GalviNia.account;
using GalviNia.core;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.message.txt;
using GalviNia.service;
using GalviNia.utility;
using StringUtility = GalviNia.utility.StringUtility;
using GalviNia.vector;

namespace GalviNia.action.core
{
	public class CoreSmartMonitor : CoreRequest
	{
		/// <summary>
		/// Custom numeric format with a positive and a negative section; zero uses the first one.
		/// For example 12.345 becomes "+12.345" and -0.5 becomes "-0.500".
		/// </summary>
		private static readonly string FORMATTER = "+0.000;-0.000";
		/// <summary>
		/// Set once at construction; decides whether putRequest ends by pushing numeric history
		/// records.
		/// </summary>
		private readonly bool createHistory;
		public CoreSmartMonitor(CoreInstance instance, bool createHistory) : base(instance)
		{
			this.createHistory = createHistory;
		}

		protected internal override int RequestMask
		{
			get
			{
				return ICoreRequestMask.REQUEST_SMART_MONITOR;
			}
		}

		/// <summary>
		/// Turns a raw integer reading into a signed text value with three decimals by dividing by
		/// 1000. For example 12345 gives "+12.345". A null reading gives an empty string, so log
		/// and history lines still build.
		/// </summary>
		private static string formatValue(int? value)
		{
			lock (typeof(CoreSmartMonitor))
			{
				if (value == null)
				{
					return "";
				}
				return ((double)(value / 1000.0)).ToString(FORMATTER);
			}
		}

		/// <summary>
		/// Numeric twin of formatValue: scales the raw reading by 1/1000 as a float, so 12345 gives
		/// 12.345f. Null input stays null, and callers use that to skip a record.
		/// </summary>
		private static float? convertValue(int? value)
		{
			lock (typeof(CoreSmartMonitor))
			{
				float? ret = null;
				if (value != null)
				{
					ret = value / 1000.0f;
				}
				return ret;
			}
		}

		/// <summary>
		/// Reads and reports the monitor snapshot. The device must have a DeviceID, because its
		/// Value is read without a null check. If the snapshot is missing, an error is logged and
		/// nothing is pushed or written.
		/// </summary>
		protected internal override void putRequest(ServiceBridge bridge, DeviceAccount device, Logger logger)
		{
			MonitorUtility.sleeping(1234);
			int[] samplers = ISampler.SAMPLERS;
			BinDeviceSmartMonitor monitor = getDeviceSmartMonitor(bridge, logger);
			if (monitor == null)
			{
				logger.error("UNABLE TO RETRIEVE SMART MONITOR INFORMATIONS!");
				return;
			}
			CoreInstance instance = Instance;
			SmartMonitor value = monitor.Monitor;
			// The local deviceID is reused below as a scratch int? for the battery, sampler mask,
			// unit and GPS status mask.
			int? deviceID = device.DeviceID;
			int deviceIDValue = deviceID.Value;
			logger.info("> SMART MONITOR EXTRA <");
			logger.info("BATTERY..: " + formatValue(value.Battery) + " Volt", formatValue(value.Battery));
			logger.info("DBM......: " + value.Dbm, value.Dbm);
			logger.info("RS.......: " + value.Rs, value.Rs);
			logger.info("GPRS.....: " + value.GprsSQ + " OF 1", value.GprsSQ);
			logger.info("GSM......: " + value.GsmSQ + " OF 31", value.GsmSQ);
			logger.info("RESTART..: " + value.SystemRestartCounter, value.SystemRestartCounter);
			TxtActivityDevice txt = new TxtActivityDevice();
			deviceID = value.Battery;
			// The battery is copied into the activity record as its unscaled reading converted to
			// float, unlike formatValue and convertValue, which divide by 1000.
			txt.Battery = deviceID == null ? null : new float?(deviceID.GetValueOrDefault());
			txt.GprsSQ = value.GprsSQ;
			txt.GsmSQ = value.GsmSQ;
			txt.SystemRestartCounter = value.SystemRestartCounter;
			txt.FirmwarePrevious = device.FirmwareVersion;
			TxtActivityDevice txtActivityDevice = txt;
			float? num;
			// EventV0 encodes the status mask. It is -1 when the mask is absent, 1 when
			// hasBatteryPin reports true, and 3 otherwise.
			if (value.MonitorStatusMask == null)
			{
				num = new float?(-1f);
			}
			else
			{
				num = value.hasBatteryPin() ? 1f : 3f;
			}
			txtActivityDevice.EventV0 = num;
			pushActivity(txt);
			// Writes one summary history line. A missing status mask is written as "NULL";
			// otherwise the mask is shown as a binary string prefixed with "b".
			instance.putDeviceHistory(deviceIDValue, "BATTERY: " + formatValue(value.Battery) + " " + "VOLT, GPRS: " + value.GprsSQ + "/1, GSM: " + value.GsmSQ + "/31, " + "RESTART: " + value.SystemRestartCounter + ", STATUS-MASK: b" + (value.MonitorStatusMask == null ? "NULL" : StringUtils.ConvertIntToBinaryString(value.MonitorStatusMask.Value)), formatValue(value.Battery), value.GprsSQ, value.GsmSQ, value.SystemRestartCounter, value.MonitorStatusMask == null ? "NULL" : StringUtils.ConvertIntToBinaryString(value.MonitorStatusMask.Value));
			logger.debug("");
			logger.info("> SMART MONITOR MEASURE <");
			// Without any measures, a single placeholder history line is written instead of
			// per-sampler lines.
			if (value.ListMeasureValues == null || value.ListMeasureValues.Count == 0)
			{
				logger.error("(NO SAMPLER MEASURE)");
				instance.putDeviceHistory(deviceIDValue, "(NO SAMPLER MEASURE)");
			}
			else
			{
				deviceID = value.SamplerMask;
				// SamplerMask must be non-null whenever measures exist, because its Value is read
				// directly.
				int num2 = deviceID.Value;
				AStringBuilder fullHistory = new AStringBuilder();
				// Walks every entry of ISampler.SAMPLERS and keeps those whose value shares a bit
				// with the sampler mask. The matching sampler value is the key into
				// ListMeasureValues, and the loop index plus one is the displayed sampler number.
				for (int i = 0; i < samplers.Length; i++)
				{
					int num3 = samplers[i];
					if ((num2 & num3) == 0)
					{
						continue;
					}
					SamplerMeasureValue samplerMeasureValue = value.ListMeasureValues[num3];
					string format = "SAMPLER{0}: {1}" + " {2} ({3})";
					object[] args = new object[]
					{
						i + 1,
						formatValue(samplerMeasureValue.Value),
						null,
						null
					};
					deviceID = samplerMeasureValue.Unit;
					args[2] = formatUnit(deviceID.Value);
					// Even indexes are labelled DC and odd ones AC, so sampler 1 is DC, sampler 2
					// is AC, sampler 3 is DC.
					args[3] = i % 2 == 0 ? "DC" : "AC";
					string message = StringUtility.format(format, args);
					logger.info(message);
					// Sampler messages are joined with ", " into one history line, which is
					// written after the loop.
					if (fullHistory.Length == 0)
					{
						fullHistory.Append(message);
					}
					else
					{
						fullHistory.Append(", ").Append(message);
					}
				}
				instance.putDeviceHistory(deviceIDValue, fullHistory.ToString());
			}
			NewSmartMonitor newSmartMonitor = monitor.NewSmartMonitor;
			// GPS status is written only when both NewSmartMonitor and its GpsStatusMonitor are
			// present.
			if ((newSmartMonitor != null ? newSmartMonitor.GpsStatusMonitor : null) != null)
			{
				GpsSmartMonitor gpsStatusMonitor = newSmartMonitor.GpsStatusMonitor;
				string format2 = "GPS TIME {0}, " + "(LAT {1} {2} LNG {3} {4} ALT {5} {6}) " + "PPS-CNT {7} SATS {8} CSQ {9} MASK b{10}";
				object[] args2 = new object[11]
				{
					gpsStatusMonitor.GpsTime,
					gpsStatusMonitor.LatitudeDir,
					gpsStatusMonitor.Latitude,
					gpsStatusMonitor.LongitudeDir,
					gpsStatusMonitor.Longitude,
					gpsStatusMonitor.Altitude,
					gpsStatusMonitor.AltitudeUnits,
					gpsStatusMonitor.PpsCounter,
					gpsStatusMonitor.SatNumber,
					gpsStatusMonitor.FixQuality,
					null
				};
				deviceID = gpsStatusMonitor.StatusMask;
				args2[10] = deviceID == null ? "NULL" : StringUtils.ConvertIntToBinaryString(gpsStatusMonitor.StatusMask.Value);
				string text = StringUtility.format(format2, args2);
				instance.putDeviceHistory(deviceIDValue, text);
			}
			MachineMonitor machineMonitor = monitor.MachineMonitor;
			if (machineMonitor != null)
			{
				string format3 = "RCON 0x{0}, SLT {1} DEVICE-STATUS b{2}";
				object[] array = new object[3];
				// The RCON register is shown in lowercase hex after a "0x" prefix, and the device
				// status mask as binary. Either field is written as "NULL" when missing.
				array[0] = machineMonitor.RconRegister == null ? "NULL" : machineMonitor.RconRegister.Value.ToString("x");
				array[1] = machineMonitor.SystemLifeTime;
				array[2] = machineMonitor.DeviceStatusMask == null ? "NULL" : StringUtils.ConvertIntToBinaryString(machineMonitor.DeviceStatusMask.Value);
				instance.putDeviceHistory(deviceIDValue, format3, array);
			}
			if (createHistory)
			{
				pushDeviceHistory(value, deviceIDValue, logger);
			}
		}

		private static string formatUnit(int unit)
		{
			return IMeasureUnit.getBigText(unit, null);
		}

		/// <summary>
		/// Sends an empty BinDeviceSmartMonitor as a GET through the bridge and returns the decoded
		/// reply. The result is null when there is no response, when the response is not
		/// successful, or when decoding the content throws. Only the decoding failure is logged
		/// here.
		/// </summary>
		private BinDeviceSmartMonitor getDeviceSmartMonitor(ServiceBridge bridge, Logger logger)
		{
			BinDeviceSmartMonitor content = new BinDeviceSmartMonitor();
			content.blow();
			BinHeader message = bridge.getBinHeader(content, IModifier.MODIFIER_GET, 1);
			GatewayCoreResponse gatewayCoreResponse = bridge.putCoreRequest(message);
			BinDeviceSmartMonitor result = null;
			if (gatewayCoreResponse != null && gatewayCoreResponse.ResponseSuccess)
			{
				try
				{
					result = gatewayCoreResponse.BinHeader.getContent<BinDeviceSmartMonitor>();
				}
				catch (Exception)
				{
					logger.error("DEVICE SMART MONITOR CONTAINS MISMATCHED DATA!");
					result = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Every helper receives the same "now", so all records from one call share the event and
		/// contact time. The records are pushed only after every helper has filled the list.
		/// </summary>
		private void pushDeviceHistory(SmartMonitor monitor, int? deviceID, Logger logger)
		{
			logger.info("PUSH DEVICE HISTORY");
			IList<TxtActivityDeviceHistory> list = new List<TxtActivityDeviceHistory>();
			DateTime now = DateUtility.getNow();
			pushDeviceHistoryBattery(monitor, deviceID, now, list);
			pushDeviceHistoryTime(monitor, deviceID, now, list);
			pushDeviceHistoryDigitals(monitor, deviceID, now, list);
			pushDeviceHistoryMeasures(monitor, deviceID, now, list);
			if (list.Count > 0)
			{
				foreach (TxtActivityDeviceHistory current in list)
				{
					pushActivity(current);
				}
			}
		}

		/// <summary>
		/// Builds a record with group 0 in which the event time and contact time are both the given
		/// date. Callers then fill in Address and EventValue.
		/// </summary>
		private TxtActivityDeviceHistory newDeviceHistory(int? deviceID, DateTime contactDate)
		{
			return new TxtActivityDeviceHistory
			{
				GroupID = 0,
				DeviceID = deviceID,
				EventDateTime = contactDate,
				ContactDateTime = contactDate
			};
		}

		/// <summary>
		/// A battery record is added only when a reading exists. It goes to the fixed address
		/// shown, with the value scaled by 1/1000.
		/// </summary>
		private void pushDeviceHistoryBattery(SmartMonitor monitor, int? deviceID, DateTime contactDate, IList<TxtActivityDeviceHistory> list)
		{
			if (monitor.Battery != null)
			{
				TxtActivityDeviceHistory item = newDeviceHistory(deviceID, contactDate);
				item.Address = 30007;
				item.EventValue = convertValue(monitor.Battery);
				list.Add(item);
			}
		}

		private void pushDeviceHistoryTime(SmartMonitor monitor, int? deviceID, DateTime contactDate, IList<TxtActivityDeviceHistory> list)
		{
		}

		private void pushDeviceHistoryDigitals(SmartMonitor monitor, int? deviceID, DateTime contactDate, IList<TxtActivityDeviceHistory> list)
		{
		}

		/// <summary>
		/// Adds one record per measure. Null entries, units for which IVectorModbusAddress gives no
		/// address, and measures with a null value are skipped. The address comes from the unit, so
		/// two measures with the same unit yield two records at the same address.
		/// </summary>
		private void pushDeviceHistoryMeasures(SmartMonitor monitor, int? deviceID, DateTime contactDate, IList<TxtActivityDeviceHistory> list)
		{
			if (monitor.ListMeasureValues == null || monitor.ListMeasureValues.Count == 0)
			{
				return;
			}
			IEnumerator<SamplerMeasureValue> enumerator = monitor.ListMeasureValues.Values.GetEnumerator();
			int? address = null;
			TxtActivityDeviceHistory txtActivityDeviceHistory = null;
			while (enumerator.MoveNext())
			{
				SamplerMeasureValue current = enumerator.Current;
				if (current == null)
				{
					continue;
				}
				address = IVectorModbusAddress.getAddress(current.Unit);
				if (address == null)
				{
					continue;
				}
				if (current.Value != null)
				{
					txtActivityDeviceHistory = newDeviceHistory(deviceID, contactDate);
					txtActivityDeviceHistory.Address = address;
					txtActivityDeviceHistory.EventValue = convertValue(current.Value);
					list.Add(txtActivityDeviceHistory);
				}
			}
		}
	}
}
