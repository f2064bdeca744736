/*
 * Runs an installation driven by text stored in user-data block 0 of a device. putRequest reads
 * that block through the service bridge and parses its lines into TxtHeader activities. Any
 * TxtActivityUserReview entries may override the assistant endpoint and the device's core request
 * mask. It then connects to that assistant over a new EthernetBridge and forwards every activity
 * in order. Block 0 is erased only when every activity is acknowledged, so a failed or partial run
 * leaves the data in place. getBirthWrapper builds a birth message wrapped for TXT transport.
 */
using System;
using System.Collections.Generic;

using GalviNia.core;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.message.txt;
using GalviNia.service;
using GalviNia.account;
using TorneLor.utility;
using TorneLor.utils;
using StringHelperClass = TorneLor.utility.StringHelperClass;

namespace GalviNia.action.core
{
	public class CoreUserInstallation:CoreRequest
	{
		
		// ********************
		// PUBLIC
		// ********************
		
		public CoreUserInstallation(CoreInstance instance):base(instance)
		{
		}

        /// <summary>
        /// See <see cref="ICoreRequestMask.REQUEST_USER_INSTALLATION"/>
        /// </summary>
		override protected internal int RequestMask
		{
			get
			{
				return ICoreRequestMask.REQUEST_USER_INSTALLATION;
			}
			
		}
		
		/// <summary>
		/// See <see cref="CoreRequest.putRequest"/>
		/// </summary>
		override protected internal void  putRequest(ServiceBridge bridge, DeviceAccount device, Logger logger)
		{
			
			// PERFORMS A GET REQUEST FOR USER-DATA BLOCK AT USER-INSTALLATION INDEX 0
			logger.info("REQUESTING USER-DATA BLOCKS..");
			// Only block 0 is read and, on success, cleared.
			int index = 0;
			BinUserData userData = getUserData(bridge, logger, index);
			
			if (userData == null)
			{
				logger.error(string.Format("UNABLE TO RETRIEVE USER-DATA INFORMATIONS ON BLOCK {0}!", new object[]{index}), index);
				return ;
			}
			
			// A missing block, or one that is empty or only whitespace, ends the request without
			// contacting the assistant or clearing anything.
			if (userData.Data == null || userData.Data.Trim().Length == 0)
			{
				logger.info(string.Format("NO USER-DATA INFORMATIONS ON BLOCK {0}", new object[]{index}), index);
				return ;
			}
			
			// VERIFY IF USER-INSTALLATION IS DONE YET
			CoreContext context = Instance.Service.Context;
			bool success = false;
			string text = userData.Data.Trim();
			logger.info(string.Format("RECEIVED USER-DATA ON BLOCK {0} OF \"{1}\"", new object[]{index, text}), index, text);
			IList<TxtHeader> listActivity = getListTxtActivity(text);
			// With no parsable activity, success stays false and the block is left uncleared.
			if (listActivity == null || listActivity.Count == 0)
			{
				logger.info(string.Format("NO TXT-HEADER INFORMATIONS ON BLOCK {0}", new object[]{index}), index);
			}
			else
			{
				// PERFORMS THE CORE-ACTIONS WITHIN USER-DATA BLOCK
				int requestMask = ICoreRequestMask.REQUEST_ALL_REQUEST;
				string assistantHostname = context.AssistantHostname;
				int assistantPort = context.AssistantPort;
				// Reviews are applied in list order, so a later review overrides any hostname,
				// port or mask set by an earlier one. Fields a review leaves unset keep the
				// context defaults or the earlier values.
				foreach (TxtHeader txt in listActivity)
				{
					TxtMessage message = txt.Message;
					if (message is TxtActivityUserReview)
					{
						TxtActivityUserReview review = ((TxtActivityUserReview) message);
						if (review.AssistantHostname != null)
						{
							assistantHostname = review.AssistantHostname;
						}
						// AssistantPort is nullable; the lifted comparison is false for null, so
						// Value is read only when a positive port is present.
						if (review.AssistantPort > 0)
						{
							assistantPort = review.AssistantPort.Value;
						}
						if (review.CoreRequestMask.HasValue)
						{
							requestMask = review.CoreRequestMask.Value;
							// A supplied mask of 0 is replaced by REQUEST_FIDO before it is
							// stored, so this path never writes a zero mask to the device.
							if (requestMask == 0)
							{
								requestMask = ICoreRequestMask.REQUEST_FIDO;
							}
							device.CoreRequestMask = requestMask;
						}
						logger.debug(string.Format("RECEIVED CORE-REQUEST-MASK {0}", new object[]{StringUtils.ConvertIntToBinaryString(requestMask)}), StringUtils.ConvertIntToBinaryString(requestMask));
					}
				}
				// CONNECT TO CORE ASSISTANT SPECIFIED AT USER-DATA
				EthernetBridge io = new EthernetBridge(logger);
				// When no review supplied an endpoint, this connects to the context's
				// AssistantHostname and AssistantPort.
				success = io.connect(assistantHostname, assistantPort);
				if (!success)
				{
					logger.error(string.Format("ERRORS CONNECTING ASSISTANT {0}:{1}", new object[]{assistantHostname, assistantPort}) + "...CORE WILL AUTOMATICALLY RETRY NEXT TIME.", new object[]{assistantHostname, assistantPort});
					// TRY TO RESTORE INITIAL CORE-REQUEST-MASK WHEN STILL NOT CONNECTED
					if (requestMask != ICoreRequestMask.REQUEST_ALL_REQUEST)
					{
						// The restore compares the local requestMask with REQUEST_ALL_REQUEST. A
						// review that set the mask to REQUEST_ALL_REQUEST itself, or no mask at
						// all, therefore triggers no reset.
						device.CoreRequestMask = ICoreRequestMask.REQUEST_ALL_REQUEST;
						logger.info("RESTORE CORE-REQUEST-MASK TO KILL'EM ALL.");
					}
				}
				if (success)
				{
					logger.info(string.Format("SUCCESSFULLY CONNECTED ASSISTANT {0}:{1}..", new object[]{assistantHostname, assistantPort}), assistantHostname, assistantPort);
					success = true;
					// Every parsed activity is sent in order, reviews included. The first missing
					// or unsuccessful reply stops the loop and leaves success false, so block 0 is
					// kept.
					foreach (TxtHeader txt in listActivity)
					{
						TxtMessage message = txt.Message;
						TxtHeader request = io.newTxtRequest(message);
						TxtHeader response = io.putTxtRequest<TxtMessage>(request, null);
						if (response == null || !response.ResponseSuccess)
						{
							logger.error(string.Format("RECEIVED MISMATCHED TXT-HEADER \"{0}\" FROM ASSISTANT", new object[]{response}), response);
							success = false;
							break;
						}
					}
				}
				else
				{
					logger.error(string.Format("ERRORS CONNECTING ASSISTANT {0}:{1}", new object[]{assistantHostname, assistantPort}), assistantHostname, assistantPort);
				}
			}
			
			// ON SUCCESS, ERASE USER-DATA BLOCK AT INDEX 0
			if (success)
			{
				logger.debug("CLEARING USER-DATA..");
				clearUserData(bridge, logger, index);
			}
		}
		
		// ********************
		// PRIVATE
		// ********************
		
		private IList<TxtHeader> getListTxtActivity(string text)
		{
			HeaderConverter<TxtMessage, TxtHeader> converter = new HeaderConverter<TxtMessage, TxtHeader>(typeof(TxtHeader));
			IList<TxtHeader> list = new List<TxtHeader>();
			// Lines that are null, empty or start with # are skipped. The converter receives the
			// index into the split array, which counts skipped lines, so for the text "#x\nA" the
			// line A is converted with index 1.
			string[] lines = StringHelperClass.Split(text, "\n", true);
			for (int i = 0; i < lines.Length; i++)
			{
				// COMSUMES A LINE
                string line = lines[i];
				if (line == null || (line.Length == 0) || line.StartsWith("#", StringComparison.Ordinal))
				{
						continue;
				}
				
				// TRIM THE LINE
				line = line.Replace("\r", "");
				// Carriage returns are removed after the empty check, so a line holding only \r
				// reaches the converter as an empty string.
				line = line.Replace("\n", "");
				
				// CREATE TXT-HEADER
				TxtHeader txtHeader = null;
				try
				{
                    // A line the converter rejects with an exception is dropped, and parsing
                    // continues with the next line.
                    txtHeader = converter.convert(line, i);
				}
				catch (Exception)
				{
                    line = null;
                    txtHeader = null;
				}
				if (txtHeader != null)
				{
					// COLLECTS TXD-HEADER
					list.Add(txtHeader);
				}
			}
			return list;
		}
		
		private BinUserData getUserData(ServiceBridge bridge, Logger logger, int block)
		{
			// CREATE AN GET REQUEST FOR USER-DATA BLOCK
			BinUserData userData = new BinUserData();
			userData.Index = block;
			userData.blow();
			BinHeader request = bridge.getBinHeader(userData, IModifier.MODIFIER_GET, 1);
			GatewayCoreResponse response = bridge.putCoreRequest(request);
			BinUserData content = null;
			// Returns null when the core gives no reply, an unsuccessful reply, or content that
			// can't be read as BinUserData; putRequest treats all three as the same error.
			if (response != null && response.ResponseSuccess)
			{
				try
				{
					content = response.BinHeader.getContent<BinUserData>();
				}
				catch (Exception ex)
				{
					logger.exception(ex);
					logger.error(string.Format("USER-DATA ON BLOCK {0} CONTAINS MISMATCHED DATA!", new object[]{block}), block);
					content = null;
				}
			}
			return content;
		}
		
		private void  clearUserData(ServiceBridge bridge, Logger logger, int block)
		{
			// CREATE A SET REQUEST FOR USER-DATA BLOCK
			BinUserData userData = new BinUserData();
			userData.Index = block;
			// Erasing is a SET of empty Data on the same index. The outcome is only logged and is
			// not reported back to putRequest.
			userData.Data = "";
			BinHeader request = bridge.getBinHeader(userData, IModifier.MODIFIER_SET, 1);
			GatewayCoreResponse response = bridge.putCoreRequest(request);
			if (response != null && response.ResponseSuccess)
			{
				logger.info(string.Format("USER-DATA ON BLOCK {0} CORRECTLY ERASED", new object[]{block}), block);
			}
			else
			{
				logger.error(string.Format("ERRORS ERASING USER-DATA ON BLOCK {0}", new object[]{block}), block);
			}
		}
		
		/// <summary>
		/// Only builds the message and sends nothing. The device's identity fields go into a
		/// BinBirth, which is wrapped in a BinHeader, then in a TxtWrapper with ValueID 4, then in
		/// a TxtHeader.
		/// </summary>
		private TxtHeader getBirthWrapper(DeviceAccount device)
		{
			// INFORMING ASSISTANT ABOUT THIS DEVICE BIRTH
			BinBirth birth = new BinBirth();
			birth.DeviceID = device.DeviceID;
			birth.MacAddress = device.MacAddress;
			birth.DeviceClass = device.DeviceClass;
			birth.DeviceClassMask = device.DeviceClassMask;
			birth.DeviceCustomization = device.DeviceCustomization;
			// WRAP INTO BIN WRAPPER MESSAGE
			BinHeader binHeader = new BinHeader();
			binHeader.Message = birth;
			TxtWrapper txtWrapper = new TxtWrapper();
			txtWrapper.ValueID = 4;
			txtWrapper.Value = binHeader;
			// WRAP INTO TXT-HEADER
			TxtHeader request = new TxtHeader();
			request.Message = txtWrapper;
			return request;
		}
    }
}
