/*
 * Pushes a device's pending device configuration and samplers configuration from the configurator
 * policy, each as a binary SET message inside a TCP transport message sent through the service
 * bridge, and records the outcome of each send as a device activity. putRequest first pushes an
 * activity with both request fields at 0, then sends the device configuration and then the
 * samplers configuration in that order. Each send goes through putConfiguration, which skips a
 * null message. takeConfiguration builds the same wrapping with a GET modifier and returns the
 * device's reply message only when its runtime type fits the expected class.
 */
using System.Reflection;
using GalviNia.account;
using GalviNia.core;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.message.tcp;
using GalviNia.message.txt;
using GalviNia.service;

namespace GalviNia.action.core
{
	public class CoreConfigurator : CoreRequest
	{
		/// <summary>
		/// cTor.
		/// </summary>
		public CoreConfigurator(CoreInstance instance)
			: base(instance)
		{

		}

		protected internal override int RequestMask
		{
			get
			{
				return ICoreRequestMask.REQUEST_CONFIGURATION;
			}
		}

		/// <summary>
		/// Sends one configuration message and records the result; a null message means the policy
		/// had nothing for this device, so only a debug line is logged and no activity is pushed.
		/// </summary>
		private void putConfiguration(ServiceBridge bridge, DeviceAccount device, Logger logger, BinMessage message, string name)
		{
			if (message == null)
			{
				logger.debug(string.Format("NO {0} UPDATE FOUND FOR DEVICEID {1} AVAILABLE.", name, device.DeviceID), name, device.DeviceID);
				return;
			}

			logger.info(string.Format("{0} UPDATE FOUND FOR DEVICEID {1}..", name, device.DeviceID), name, device.DeviceID);

			TxtActivityDevice txtActivity = new TxtActivityDevice();
			// The flag is computed once and passed to every setRequestConfiguration call below, so
			// the initial 0 and the final status address the same field.
			bool getSampler = message.OperationID.Equals(101);
			txtActivity.setRequestConfiguration(getSampler, 0);

			BinHeader binRequest = bridge.newBinRequest(1, message);
			// Marks the binary request as a write; takeConfiguration sends the same wrapping with
			// MODIFIER_GET instead.
			binRequest.Modifier = IModifier.MODIFIER_SET;

			TcpTransportMessage tcpMessage = new TcpTransportMessage();
			// The binary header is carried as the payload of a transport message with FormatID 1,
			// which is then wrapped again in a TCP header by newTcpRequest.
			tcpMessage.FormatID = 1;
			tcpMessage.Message = binRequest;

			TcpHeader request = bridge.newTcpRequest<TcpMessage, TcpHeader>(tcpMessage);
			GatewayCoreResponse coreResponse = bridge.putCoreRequest(request);

			// Three outcomes map to three status codes: no response gives 4, a successful response
			// gives 2, a response without success gives 3.
			if (coreResponse == null)
			{
				logger.error(string.Format("UNABLE TO RECEIVE {0} CONFIRMATION DUE RESPONSE ERRORS!", name), name);
				txtActivity.setRequestConfiguration(getSampler, 4);
			}
			else if (coreResponse.ResponseSuccess)
			{
				logger.info(string.Format("{0} CORRECTLY SENT AND RECEIVED BY DEVICE!", name), name);
				txtActivity.setRequestConfiguration(getSampler, 2);
			}
			else
			{
				logger.error(string.Format("GATEWAY ERRORS DURING SENDING {0} TO DEVICE DUE NETWORK PROBLEM?", name), name);
				txtActivity.setRequestConfiguration(getSampler, 3);
			}

			// The activity is pushed only after the status is set, so it carries the final code
			// rather than the 0 set above.
			pushActivity(txtActivity);
		}

		/// <summary>
		/// Returns default(T), which is null for these message classes, on every failure path: no
		/// response, unsuccessful response, missing header or message, or a reply whose type is not
		/// assignable to messageClass.
		/// </summary>
		private T takeConfiguration<T>(EthernetBridge bridge, DeviceAccount device, Logger logger, T message, string name, System.Type messageClass)  where T : BinMessage
		{
			T result = default(T);

			logger.info(string.Format("REQUESTING {0} AT DEVICEID {1}..", name, device.DeviceID), name, device.DeviceID);

			BinHeader binRequest = bridge.newBinRequest(1, message);
			binRequest.Modifier = IModifier.MODIFIER_GET;

			TcpTransportMessage tcpMessage = new TcpTransportMessage();
			tcpMessage.FormatID = 1;
			tcpMessage.Message = binRequest;

			TcpHeader tcpRequest = bridge.newTcpRequest<TcpMessage, TcpHeader>(tcpMessage);
			GatewayCoreResponse coreResponse = bridge.putCoreRequest(tcpRequest);

			if (coreResponse == null)
			{
				logger.error(string.Format("UNABLE TO RECEIVE {0} RESPONSE DUE RESPONSE ERRORS!", name), name);
			}
			else if (coreResponse.ResponseSuccess)
			{
				logger.info(string.Format("REQUEST {0} CORRECTLY SENT AND RECEIVED BY DEVICE!", name), name);
				binRequest = coreResponse.BinHeader;
				if (binRequest != null && binRequest.Message != null)
				{
					// Checks the runtime type before the cast so that a reply of another message
					// class is logged instead of raising an InvalidCastException.
					if (messageClass.GetTypeInfo().IsAssignableFrom(binRequest.Message.GetType().GetTypeInfo()))
					{
						result = (T)binRequest.Message;
					}
					else
					{
						logger.error(string.Format("MESSAGE CLASS \"{0}\" ", binRequest.Message.GetType().FullName) + string.Format("ISN'T AS INSTANCE OF \"{0}\" AS EXPECTED!", messageClass.FullName), binRequest.Message.GetType().FullName, messageClass.FullName);
					}
				}
				else
				{
					logger.error("RESPONSE DOES NOT CONTAIN A VALID HEADER OR A VALID MESSAGE!");
				}
			}
			else
			{
				logger.error(string.Format("GATEWAY ERRORS DURING REQUESTING {0} TO DEVICE DUE NETWORK PROBLEM?", name), name);
			}

			return result;
		}

		protected internal override void putRequest(ServiceBridge bridge, DeviceAccount device, Logger logger)
		{
			TxtActivityDevice txtActivity = new TxtActivityDevice();
			// Both fields are reset to 0 and pushed before any send, so the activity stream shows
			// the attempt even if a later step throws.
			txtActivity.RequestDeviceConfiguration = 0;
			txtActivity.RequestSamplerConfiguration = 0;
			pushActivity(txtActivity);

			ConfiguratorPolicy policy = FileSystem.ConfiguratorPolicy;

			BinDeviceConfiguration newDeviceConfiguration = null;
			// A null is passed in as the new configuration; the policy's return value, possibly
			// null, decides whether anything is sent.
			BinDeviceConfiguration deviceConfiguration = policy.getDeviceConfiguration(device, logger, newDeviceConfiguration);
			putConfiguration(bridge, device, logger, deviceConfiguration, "DEVICE CONFIGURATION");

			BinSamplerConfiguration newSamplerConfiguration = null;
			BinSamplerConfiguration samplerConfiguration = policy.getSamplerConfiguration(device, logger, newSamplerConfiguration);
			putConfiguration(bridge, device, logger, samplerConfiguration, "SAMPLERS CONFIGURATION");
		}
	}
}
