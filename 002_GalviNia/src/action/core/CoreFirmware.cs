/*
 * Updates a device either with new firmware or, when no firmware is due, with the configuration
 * messages the firmware policy supplies, sending each as a core request over the service bridge.
 * Results go to the device history and to a TxtActivityDevice. That activity is pushed once before
 * sending, with RequestFirmware at 1 or 0, and again afterwards with the result. The firmware send
 * raises the bridge timeout to FIRMWARE_TIMEOUT and then puts back the previous value.
 * Configuration sends continue past individual failures, and a single flag records whether any of
 * them failed.
 */
using System.Collections.Generic;
using GalviNia.account;
using GalviNia.core;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.mask;
using GalviNia.message.tcp;
using GalviNia.message.txt;
using GalviNia.service;

namespace GalviNia.action.core
{
	public class CoreFirmware : CoreRequest
	{
		public const int FIRMWARE_TIMEOUT = 1800000; /// 30 minutes

		public CoreFirmware(CoreInstance instance):base(instance)
		{
		}

		protected internal override int RequestMask
		{
			get
			{
				return ICoreRequestMask.REQUEST_FIRMWARE;
			}
		}

		protected internal override void putRequest(ServiceBridge bridge, DeviceAccount device, Logger logger)
		{
			CoreInstance instance = Instance;

			int? deviceID = device.DeviceID;
			// Converting the nullable ID to int needs a DeviceID; a null value makes the
			// conversion throw InvalidOperationException.
			int id = (int)deviceID;

			TxtActivityDevice activity = new TxtActivityDevice();
			activity.FirmwarePrevious = device.FirmwareVersion;

			FirmwarePolicy policy = FileSystem.FirmwarePolicy;
			BinFirmware firmware = policy.getFirmware<EthernetIO>(device, true, bridge);

			if (firmware == null)
			{
				logger.debug(string.Format("NO FIRMWARE UPDATE FOUND FOR DEVICE \"{0}\" AVAILABLE.", device), device);
				activity.RequestFirmware = 0;
				instance.pushActivity(activity);

				IList<BinHeader> configurations = policy.getConfigurations(device, bridge);

				// Returns without a second push, so the only activity left is the one with
				// RequestFirmware at 0.
				if (configurations == null || configurations.Count == 0)
				{
					logger.debug(string.Format("NO CONFIGURATIONS UPDATE FOUND FOR DEVICE \"{0}\" AVAILABLE.", device), device);
					return;
				}
				logger.debug(string.Format("SENDING {0} CONFIGURATIONS UPDATE ", configurations.Count) + string.Format("FOUND FOR DEVICE \"{0}\" AVAILABLE..", device), configurations.Count, device);

				bool configurationOK = true;

				foreach (BinHeader configuration in configurations)
				{
					// RequestContactServer is set only for BinContactServer messages; other
					// configuration messages affect just the overall flag and the history.
					bool configuringServer = configuration.Message is BinContactServer;
					logger.debug(string.Format("SENDING ({0})", configuration.Message.GetType().FullName) + string.Format(" \"{0}\" MESSAGE..", configuration.MessageAsText), configuration.Message.GetType().FullName, configuration.MessageAsText);

					TcpHeader request = bridge.newTcpRequest<BinMessage, BinHeader>(configuration);
					GatewayCoreResponse coreResponse = bridge.putCoreRequest(request);
					if (coreResponse == null)
					{
						logger.error("UNABLE TO RECEIVE MESSAGE CONFIRMATION DUE RESPONSE ERRORS!");
						if (configuringServer)
						{
							activity.RequestContactServer = 4;
						}
						// Failures do not break the loop; the flag stays false once any message
						// fails, for example two successes and one failure still gives the error
						// history entry.
						configurationOK = false;
					}
					else if (coreResponse.ResponseSuccess)
					{
						logger.info("MESSAGE CORRECTLY SENT AND RECEIVED BY DEVICE!");
						instance.putDeviceHistory(id, "SUCCESS SENDING " + string.Format("CONTACT-SERVER \"{0}\".", configuration.MessageAsText), configuration.MessageAsText);
						if (configuringServer)
						{
							activity.RequestContactServer = 2;
						}
					}
					else
					{
						logger.error("GATEWAY ERRORS DURING SENDING FIRMWARE TO DEVICE DUE NETWORK PROBLEM?");
						instance.putDeviceHistory(id, "FAILURE SENDING " + string.Format("CONTACT-SERVER \"{0}\"..", configuration.MessageAsText), configuration.MessageAsText);
						if (configuringServer)
						{
							activity.RequestContactServer = 3;
						}
						configurationOK = false;
					}
				}

				if (configurationOK)
				{
					instance.putDeviceHistory(id, "SUCCESSFULLY SENT CONTACT-SERVER CONFIGURATIONS... PLEASE REVIEW THE OTHER SERVER.");
				}
				else
				{
					instance.putDeviceHistory(id, "ERRORS SENDING CONTACT-SERVER CONFIGURATIONS DUE PREVIOUS ERRORS!");
				}
				pushActivity(activity);
			}
			else
			{
				logger.info(string.Format("FIRMWARE UPDATE VERSION {0} ", firmware.FirmwareVersion) + string.Format("OF {0} ", firmware.ListAddresses.Count) + string.Format("ADDRESSES FOUND FOR DEVICE \"{0}\"..", device), firmware.FirmwareVersion, firmware.ListAddresses.Count, device);
				activity.FirmwareNext = firmware.FirmwareVersion;
				// Status 1 is pushed before the send; it is replaced by 2, 3 or 4 below and pushed
				// again.
				activity.RequestFirmware = 1;
				instance.pushActivity(activity);

				int timeout = bridge.Timeout;
				// The previous timeout is saved so it can be put back after the firmware transfer,
				// which can take far longer than a normal request.
				bridge.Timeout = FIRMWARE_TIMEOUT;

				TcpHeader request = bridge.newTcpRequest<BinMessage, BinHeader>(firmware);
				GatewayCoreResponse coreResponse = bridge.putCoreRequest(request);

				if (coreResponse == null)
				{
					logger.error("UNABLE TO RECEIVE FIRMWARE CONFIRMATION DUE RESPONSE ERRORS!");
					activity.RequestFirmware = 4;
				}
				else if (coreResponse.ResponseSuccess)
				{
					logger.info("FIRMWARE CORRECTLY SENT AND RECEIVED BY DEVICE!");
					instance.putDeviceHistory(id, string.Format("CORRECTLY BURNING FIRMWARE {0}..YEAH!", firmware.FirmwareVersion), firmware.FirmwareVersion);
					activity.RequestFirmware = 2;
				}
				else
				{
					logger.error("GATEWAY ERRORS DURING SENDING FIRMWARE TO DEVICE DUE NETWORK PROBLEM?");
					instance.putDeviceHistory(id, string.Format("FAILURE DOWNLOADING FIRMWARE {0}..", firmware.FirmwareVersion), firmware.FirmwareVersion);
					activity.RequestFirmware = 3;
				}

				// Restored before the final push, so later requests on this bridge use the
				// original timeout.
				bridge.Timeout = timeout;
				pushActivity(activity);
			}
		}
	}
}
