/*
 * Simulates a device on the far end of an Ethernet link. run connects an EthernetBridge to
 * hostname:port, then polls for binary messages and answers birth, smart-monitor and track-measure
 * requests with fixed responses until an exit message arrives. run creates the bridge and logger,
 * so the do* helpers and putResponse work only when called from inside it. Working and
 * forcefullyKill return true and do nothing else.
 */
using System;
using TorneLor.id;
using TorneLor.utility;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;

namespace GalviNia.device
{

	public class DeviceClient : IMonitorable
	{

		/// <summary>
		/// Sent in the birth reply and copied into the track-measure key.
		/// </summary>
		private readonly int? deviceID;

		private readonly string hostname;

		private readonly int? macAddress;

		private readonly int port;

		/// <summary>
		/// Created in run; null until run is called.
		/// </summary>
		private EthernetBridge bridge;

		private Logger logger;

		public DeviceClient(string hostname, int port, int? deviceID, int? macAddress)
		{
			this.hostname = hostname;
			this.port = port;
			this.deviceID = deviceID;
			this.macAddress = macAddress;
		}

		/// <summary>
		/// Always true, whether or not the connection is up.
		/// </summary>
		public bool Working
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Stops nothing; the loop in run ends when an exit message is handled.
		/// </summary>
		public bool forcefullyKill()
		{
			return true;
		}

		public void run()
		{
			logger = new Logger((int?)LoggingLevel.TRACE, "DeviceClientTest");
			EthernetIO @out = new EthernetIO(logger);
			bridge = new EthernetBridge(@out);
			// On a failed connect this logs an error and returns without entering the loop.
			if (bridge.connect(hostname, port))
			{
				bool exitRequested = false;
				while (!exitRequested)
				{
					// A null header means nothing was taken; the client sleeps 200 ms and polls
					// again.
					BinHeader header = bridge.takeBinMessage<BinMessage>(null);
					if (header == null)
					{
						MonitorUtility.sleeping(200L);
					}
					else
					{
						bool ok = true;
						string messageName = "NO-MANAGED";
						int? requestID = header.RequestID;
						string res;
						int? operationID = header.OperationID;
						if (operationID != null)
						{
							// 100 is birth, 110 is smart monitor and 104 is track-measure; any
							// other ID keeps the name "NO-MANAGED".
							switch (operationID)
							{
								case 100:
									ok = doBirth(requestID);
									messageName = "BIRTH";
									break;
								case 110:
									ok = doSmartMonitor(requestID);
									messageName = "MONITOR";
									break;
								case 104:
									ok = doTrackMeasure(requestID);
									messageName = "TRACK-MEASURE";
									break;
								default:
									break;
							}
						}
						// The operation is compared with Message EXIT only when no case matched.
						// The exit reply closes the bridge, and the loop ends after this pass.
						if (messageName.Equals("NO-MANAGED", StringComparison.CurrentCultureIgnoreCase))
						{
							operationID = header.OperationID;
							if (operationID.Value == Message<BinHeader, BinMessage>.EXIT)
							{
								ok = doExit(requestID);
								messageName = "EXIT";
								exitRequested = true;
							}
						}
						// Other unmatched operations get no reply, but ok is still true, so they
						// are logged as SUCCESS.
						res = ok ? "SUCCESS" : "FAILURE";
						logger.debug(string.Format("MANGED MESSAGGE {0} WITH {1}", messageName, res), messageName, res);
						MonitorUtility.sleeping(200L);
					}
				}
			}
			else
			{
				logger.error("UNABLE TO CONNECT");
			}
		}

		/// <summary>
		/// Birth reply with this client's IDs, device class 1 and firmware 711. blow() runs before
		/// sending, as it does in the monitor and exit replies.
		/// </summary>
		private bool doBirth(int? requestID)
		{
			BinBirth message = new BinBirth();
			message.DeviceID = deviceID;
			message.DeviceClass = 1;
			message.FirmwareVersion = 711;
			message.MacAddress = macAddress;
			message.blow();
			return putResponse(message, requestID);
		}

		private bool doSmartMonitor(int? requestID)
		{
			BinDeviceSmartMonitor message = new BinDeviceSmartMonitor();
			SmartMonitor monitor = new SmartMonitor();
			monitor.Battery = 4678;
			message.Monitor = monitor;
			message.blow();
			return putResponse(message, requestID);
		}

		/// <summary>
		/// Key spans from now to 24 hours later, with sampler mask 3 (bits 0 and 1).
		/// </summary>
		private bool doTrackMeasure(int? requestID)
		{
			BinTrackMeasure message = new BinTrackMeasure();
			System.DateTime now = DateTime.Now;
			System.DateTime endDate = DateUtility.addDate(now, DateUtility.CALENDAR.HOUR_OF_DAY, 24);
			BinMeasureKey key = new BinMeasureKey();
			key.BeginDateTime = now;
			key.EndDateTime = endDate;
			key.MeasureType = IMeasureType.MEASURE_TYPE_LONG;
			key.PageType = IPageType.PAGE_TYPE_COMMON;
			key.DeviceID = deviceID;
			key.SamplerMask = 1 + 2;
			message.Key = key;
			Page page = new Page();
			page.Counter = 1;
			page.PageType = IPageType.PAGE_TYPE_COMMON;
			return putResponse(message, requestID);
		}

		private bool doExit(int? requestID)
		{
			BinExitMessage message = new BinExitMessage();
			message.blow();
			// The result of sending the reply is ignored; the method returns the result of closing
			// the bridge.
			putResponse(message, requestID);
			return bridge.close();
		}

		private bool putResponse(BinMessage message, int? responseID)
		{
			// The response is wrapped with MODIFIER_GET and message type 1. Its request ID is the
			// negated incoming ID: request 42 is answered with -42, and a null ID stays null.
			BinHeader response = bridge.getBinHeader(message, IModifier.MODIFIER_GET, 1);
			response.RequestID = responseID == null ? null : -1 * responseID;
			return bridge.putBinMessage(response);
		}
	}
}
