/*
 * Sends a track measure request for one key and time range to the device and reports its progress
 * as activity. The request is sent with a longer bridge timeout, which is restored afterwards.
 * Activity states are pushed through pushTrackActivity: 1 before sending, then 2 on success, 3 on
 * an unsuccessful response, or 4 when there is no response. On success, the key of each returned
 * BinTrackMeasure is collected into a sorted set that callers read through ListCompleteKeys.
 */
using System;
using System.Collections.Generic;
using GalviNia.account;
using GalviNia.core;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.message.tcp;
using GalviNia.message.txt;
using GalviNia.service;

namespace GalviNia.action.core
{
	public class CoreTrackMeasure : CoreRequest
	{
		/// <summary>
		/// A SortedSet, so a key returned twice is stored once and iteration follows the keys'
		/// ordering.
		/// </summary>
		private readonly SortedSet<BinMeasureKey> listCompleteKeys = new SortedSet<BinMeasureKey>();

		/// <summary>
		/// Temporarily replaces the bridge's timeout for this request only.
		/// </summary>
		public const int TRACK_READING_TIMEOUT = 3600000;
		private readonly BinTrackMeasure measure;

		public CoreTrackMeasure(CoreInstance instance, BinTrackMeasure measure) : base(instance)
		{
			this.measure = measure;
		}

		public virtual SortedSet<BinMeasureKey> ListCompleteKeys
		{
			get
			{
				return listCompleteKeys;
			}
		}

		protected internal override int RequestMask
		{
			get
			{
				return ICoreRequestMask.REQUEST_TRACK_MEASURE;
			}
		}

		private void pushCompleteKey(BinMeasureKey key)
		{
			listCompleteKeys.Add(key);
		}

		/// <summary>
		/// Maps the key's page type to one activity field and pushes it. Type 1 sets common track,
		/// intensive types (per IPageTypeID) set intensive track, 4 sets report track, and 3 sets
		/// resample track. A null key, a null page type or any other type pushes nothing.
		/// </summary>
		private void pushTrackActivity(BinMeasureKey key, int? state)
		{
			if (key == null || key.PageType == null)
			{
				return;
			}
			TxtActivityDevice txtActivityDevice = new TxtActivityDevice();
			if (key.PageType.Equals(1))
			{
				txtActivityDevice.RequestCommonTrack = state;
			}
			else if (IPageTypeID.isIntensiveTrack(key.PageType))
			{
				txtActivityDevice.RequestIntensiveTrack = state;
			}
			else if (key.PageType.Equals(4))
			{
				txtActivityDevice.RequestReportTrack = state;
			}
			else if (key.PageType.Equals(3))
			{
				txtActivityDevice.RequestResampleTrack = state;
			}
			else
			{
				txtActivityDevice = null;
			}
			if (txtActivityDevice != null)
			{
				pushActivity(txtActivityDevice);
			}
		}

		protected internal override void putRequest(ServiceBridge bridge, DeviceAccount device, Logger logger)
		{
			logger.info("REQUESTING TRACK MEASURE KEY=(" + measure.Key + ") " + "DATETIME=(" + measure.BeginDateTime + ", " + measure.EndDateTime + ")..", measure.Key, measure.BeginDateTime, measure.EndDateTime);
			// Resample-page requests are dropped with an error when the device firmware is at
			// least 453.
			if (device != null && device.FirmwareVersion != null && device.FirmwareVersion >= 453 && measure.Key != null && measure.PageType == IPageType.PAGE_TYPE_RESAMPLE)
			{
				logger.error("UNUSEFUL REQUEST RESAMPLE-PAGE DUE FIRMWARE " + device.FirmwareVersion + " IS TOO NEWBIE!", device.FirmwareVersion);
				return;
			}
			// The previous timeout is saved so it can be set back after the response is handled.
			int timeout = bridge.Timeout;
			bridge.Timeout = TRACK_READING_TIMEOUT;
			TcpHeader message = bridge.newTcpRequest<BinMessage, BinHeader>(measure);
			pushTrackActivity(measure.Key, 1);
			GatewayCoreResponse gatewayCoreResponse = bridge.putCoreRequest(message);
			if (gatewayCoreResponse == null)
			{
				logger.error("UNABLE TO RECEIVE TRACK MEASURE DATA DUE RESPONSE ERRORS!");
				pushTrackActivity(measure.Key, 4);
			}
			else if (gatewayCoreResponse.ResponseSuccess)
			{
				logger.info("TRACK MEASURE DATA CORRECTLY SENT AND RECEIVED BY DEVICE!");
				pushTrackActivity(measure.Key, 2);
				TcpRetrieveMessage content = gatewayCoreResponse.Response.getContent<TcpRetrieveMessage>();
				if (content == null)
				{
					logger.error("NO MEASURE TRACK DATA FOUND IN MESSAGE RETRIEVE, MESSAGE MISMATCH?");
				}
				else
				{
					int? num = content.BinMessageCount;
					int count;
					// A null or zero declared count makes the logged actual count 0, without
					// reading the list.
					if (num != null && num != 0)
					{
						count = content.ListBinMessages.Count;
					}
					else
					{
						count = 0;
					}
					int? num2 = new int?(count);
					logger.info("FOUND " + num + " MESSAGES IN LIST AS MEASURE TRACK DATA", num, num2);
					if (content.hasBinMessages())
					{
						foreach (BinHeader current in content.ListBinMessages)
						{
							// A message that fails to decode is logged and skipped, so the
							// remaining keys are still collected.
							try
							{
								BinMeasureKey key = current.getContent<BinTrackMeasure>().Key;
								pushCompleteKey(key);
								pushTrackActivity(key, 2);
							}
							catch (Exception value)
							{
								logger.exception(value);
								logger.error("ERRORS SEARCHING COMPLETE KEY DUE PREVIOUS ERRORS");
							}
						}
					}
				}
			}
			else
			{
				logger.error("GATEWAY ERRORS DURING RECEIVING TRACK MEASURE DATA TO DEVICE DUE NETWORK PROBLEM?");
				pushTrackActivity(measure.Key, 3);
			}
			bridge.Timeout = timeout;
		}
	}
}
