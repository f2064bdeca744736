using System;

using ApplicationContext = GalviNia.application.ApplicationContext;
using EthernetBridge = GalviNia.io.ethernet.EthernetBridge;
using Logger = GalviNia.logger.Logger;
using GalviNia.message;
using GalviNia.message.id;
using GalviNia.message.bin;
using GalviNia.message.tcp;
using GalviNia.account;
using DeviceConnection = GalviNia.message.common.DeviceConnection;
using StringBuilder = TorneLor.utility.AStringBuilder;

namespace GalviNia.action.application
{
	
	/// <summary>
	/// Opens a monitoring channel to one device through the core, reports connection states to the
	/// listener, then hands the live channel to a DeviceMonitorController for device requests.
	/// </summary>
	public class ApplicationDeviceMonitor:ApplicationAction<CommandAccount>, IDeviceMonitorSpeaker
	{
		
		private readonly DeviceConnection connection;
		
		private readonly IDeviceMonitorListener listener;

        private readonly int maxReplies;

        private DeviceMonitorController controller;
		
		public ApplicationDeviceMonitor(ApplicationContext context, DeviceConnection connection, int maxReplies, IDeviceMonitorListener listener):base(context)
		{
			this.listener = listener;
			this.connection = connection;
            this.maxReplies = maxReplies;
            controller = null;
		}
		
		protected internal override CommandAccount Account
		{
			get
			{
				return new CommandAccount();
			}
			
		}
		
		public virtual IDeviceMonitorListener Listener
		{
			get
			{
				return listener;
			}
			
		}
		
		/// <summary>
		/// Returns TRUE whether command-stream is open
		/// </summary>
		public virtual bool Open
		{
			get
			{
				return Ethernet.Open;
			}
			
		}
		
		/// <summary>
		/// Closes command-stream, Device-Monitor is down.
		/// </summary>
		public virtual bool close()
		{
			return Ethernet.close();
		}
		
		/// <summary>
		/// Performs a GET/NACK BIRTH MESSAGE action to the device under control
		/// </summary>
		/// <returns> the device BinBirth parameters </returns>
		public virtual BinBirth Birth
		{
			get
			{
                BinBirth birth = new BinBirth();
                // A zeroed id and MAC make this a query and not a claim of identity. The listener
                // receives the device's response, not this request object.
                birth.DeviceID = 0;
                birth.MacAddress = 0;
				BinBirth response = putRequest(birth, IModifier.MODIFIER_GET);
				if (response != null)
				{
					listener.onBirth(response);
				}
				return response;
			}
			
		}
		
		/// <summary>
		/// Performs a GET/NACK 0x4B DEVICE CONFIGURATION action to the device under control
		/// </summary>
		/// <returns> the device APN/GPRS configuration parameters </returns>
		public virtual BinDeviceConfiguration DeviceConfiguration
		{
			get
			{
				BinDeviceConfiguration connect = new BinDeviceConfiguration();
				// Only used once doProcess has created the controller, since putRequest returns
				// null until then.
				connect.blow();
				return putRequest(connect, IModifier.MODIFIER_GET);
			}
			
		}
		
		/// <summary>
		/// Performs a GET/NACK 0x4C SOCKET CONNECTION/DATA-PIPELINE USAGE action to the device under control
		/// </summary>
		/// <returns> the device DATA-PIPELINE USAGE/BILLING COUNTER parameters </returns>
		public virtual BinSamplerConfiguration SamplerConfiguration
		{
			get
			{
				BinSamplerConfiguration connect = new BinSamplerConfiguration();
				connect.blow();
				return putRequest(connect, IModifier.MODIFIER_GET);
			}
			
		}
		
		/// <summary>
		/// Performs a SET/ACK 0x4B DEVICE CONFIGURATION action to the device under control
		/// </summary>
		/// <returns> the received device APN/GPRS parameters </returns>
		public virtual BinDeviceConfiguration putDeviceConfiguration(BinDeviceConfiguration configuration)
		{
			return putRequest(configuration, IModifier.MODIFIER_SET);
		}
		
		/// <summary>
		/// Performs a SET/ACK 0x4C SOCKET CONNECTION/DATA-PIPELINE USAGE action to the device under control
		/// </summary>
		/// <returns> the received device DATA-PIPELINE USAGE/BILLING COUNTER parameters </returns>
		public virtual BinSamplerConfiguration putSamplerConfiguration(BinSamplerConfiguration configuration)
		{
			return putRequest(configuration, IModifier.MODIFIER_SET);
		}
		
		private string getConnectionAsLog(TcpDeviceConnection message, bool exception)
		{
			DeviceAccount account = message.Device;
			if (account != null)
			{
				Ethernet.populateAccount(account);
			}
			
			StringBuilder sb = new StringBuilder();
			if (exception)
			{
				sb.Append("EXCEPTION DURING RECEIVING");
			}
			else
			{
				sb.Append("RECEIVE");
			}
			string str = null;
			if (message.ConnectionState != null)
			{
				// State codes map to names for logging only. Any value not listed here, or a null
				// state, prints as unknown.
				switch (message.ConnectionState)
				{
					
					case 1: 
						str = "CONNECTING";
						break;
					
					case 2: 
						str = "CONNECTED";
						break;
					
					case 8: 
						str = "BUSY";
						break;
					
					case 4: 
						str = "FAILURE";
						break;
					
					case 16: 
						str = "UNAVAILABLE";
						break;
					}
			}
			if (str == null)
			{
				str = "UNKNOW?";
			}
			sb.Append(" NEW STATE ").Append(str);
			sb.Append(" FROM GATEWAY \"").Append(message.Gateway).Append("\"");
			sb.Append(" ON DEVICE \"").Append(message.Device).Append("\"..");
			return sb.ToString();
		}
		

		protected internal override bool doProcess(EthernetBridge bridge, CommandAccount account, Logger logger)
		{
            // requests a device connection to core..
            TcpDeviceConnection request = new TcpDeviceConnection();
			request.Connection = connection;
            // Passes maxReplies to the core, which uses it to limit the connection-state messages
            // sent back.
            request.MaxReplies = maxReplies;
            
            // when request isn't accepted
            TcpHeader header = bridge.newTcpRequest(request);
            TcpHeader response = bridge.putTcpRequest<TcpGenericMessage>(header, typeof(TcpGenericMessage));
            bool success = (response != null && response.ResponseSuccess);
			if (!success)
			{
				logger.error(string.Format("UNABLE TO CONNECT AT DEVICE \"{0}\" DUE NETWORK PROBLEMS?", new object[]{connection}), connection);
                listener.onConnectionFailure();
				return false;
			}

            // otherwise starts to receive message exchange statistics about...
			int pass = 1;
			bool exitFromReceiveLoop = false;
            TcpDeviceConnection channel = null;
			// Operation 101 carries intermediate connection states, and the loop keeps reading
			// them. A successful generic reply is the only way out with success, and any other
			// reply ends the monitor with a failure.
			while (!exitFromReceiveLoop)
			{
                logger.debug(string.Format("RECEIVING #{0} GATEWAY USAGE INFORMATION ON PROGRESS..", new object[]{pass}), pass);
				response = bridge.takeTcpMessage<TcpGenericMessage>(null);
				if (response == null)
                {
                    logger.error("ERRORS DURING RECEIVING GATEWAY USAGE INFORMATION DUE NO MESSAGE RECEIVED!");
                    listener.onConnectionFailure();
                    return false;
				}
				
				// CHECK FOR CONNECTION STATE INFORMATION MESSAGE
				if (response.hasOperationID(101))
				{
                    TcpDeviceConnection responseCast = response.getContent<TcpDeviceConnection>();
					if (response.ResponseException)
					{
                        logger.error(getConnectionAsLog(responseCast, true));
						listener.onConnectionFailure(responseCast);
						return false;
					}
                    else 
                    {
                        logger.debug(getConnectionAsLog(responseCast, false));
                        listener.onConnectionAttempt(responseCast);
                        // Keeps the latest reported state so the success callback can receive the
                        // channel that actually connected.
                        channel = responseCast;
                    }
                }
                else if (response.hasOperationID(Message<BinHeader, BinMessage>.GENERIC))
                {
                    if (response.ResponseSuccess)
                    {
                        logger.info("CORRECTLY CONNECTED AT DEVICE USING PREVIOUS GATEWAY, EXIT FROM RECEIVING GATEWAY USAGE INFORMATIONS");
                        listener.onConnectionSuccess(channel);
                        exitFromReceiveLoop = true;
                        continue;
                    }
                    else
                    {
                        logger.error(string.Format("ERRORS DURING CONNECTING AT DEVICE \"{0}\" DUE " + "CONNECTION ABORTED BY CORE..", new object[]{connection}), connection);
                        listener.onConnectionFailure();
                        return false;
                    }
                }
                 // ABORTING...
                else if (response.ExitMessage != null)
                {
                    listener.onConnectionFailure();
                    break;
                } 
                // received a mismatched message..
                else
                {
                    logger.error(string.Format("RECEIVED MISMATCHED MESSAGE \"{0}\" FROM CORE..", new object[]{response}), response);
                    listener.onConnectionFailure();
                    return false;
                }
                pass++;
            }
			
            // STOP DUE PREVIOUS ERRORS
            if ((response == null) || (response.ExitMessage != null) || (!response.ResponseSuccess))
			{
                logger.error("ABORTING DEVICE CONNECTION PROCESS DUE PREVIOUS ERRORS");
                listener.onConnectionFailure();
				return false;
			}
			
			// create DEVICE-PROTOCOL access controller against 
			// currently connection (which is with the device as server socket)
			// device is ready to receive 1 001B GET BIRTH MESSAGE request
			controller = new DeviceMonitorController(this, logger);
			
			// performs one request DEVICE BIRTH INFORMATION-PROTOCOL
			BinBirth birth = Birth;
			
            // controller exit..
            if (bridge.Open)
            {
                controller.execute();
			}
            
            // closing connection with filter..
            if (bridge.Open)
            {
                bridge.putBinExitMessage();
            }
            return true;
		}
		
		
		/// <summary>
		/// Using current garbage channel device-monitor performs and send 
		/// desumed official manager message request to device
		/// </summary>
		private T putRequest<T>(T message, int? modifier) where T:BinMessage
		{
			Logger logger = Logger;
			EthernetBridge bridge = Ethernet;
			// Rejects every request until doProcess has set up the controller on an open stream.
			if ((controller == null) || (!bridge.Open))
			{
				logger.error("REJECTING REQUEST DUE DEVICE ISN'T ALREADY CONNECTED OR CONNECTION IS DOWN!");
				return null;
			}
			
            T content = null;

			if (bridge.Open)
			{
                BinHeader header = bridge.getBinHeader(message, modifier, 1);
                BinHeader response = controller.putBinRequest(header);
				if (response != null && response.ResponseSuccess)
				{
					try
					{
                        // A response whose message is not a T yields null instead of throwing to
                        // the caller.
                        content = (T) response.Message;
					}
					catch (Exception)
					{
                        content = null;
					}
				}
			}
            return content;
		}
	}
}
