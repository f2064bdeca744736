using System;
using TorneLor.utility;
using GalviNia.account;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.utility;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.device
{
	/// <summary>
	/// By the classname, this type is a POJO except for the methods processDevice and Description.
	/// Also, the class has NO dependencies with the class persister when it is done with the class Persister's instantiator.<br>
	/// <br>
	/// Device is the entity that represents a sample-device under the gateway control.<br>
	/// Several generic proprieties are available for the Device type, these are:<br>
	/// Registered ID: a device identifier (not NULL value, an integer greater than zero) also known as 'register' within the gateway,<br>
	/// Key: unique value of the device connection for the gateway that is created and destroyed with the parent connector,<br>
	/// Last Whois: covers the last whois message sent by the device,<br>
	/// Whois Time: the time indicating when the Last Whois message received,<br>
	/// Whois Request-ID: the request id received with the last whois message.<br>
	/// <br>
	/// The structure class must contains some mandatory methods:<br>
	/// Dispose(): dispose the device ensuring the reference the device does not exist,<br>
	/// Close(): close the device communication,<br>
	/// NewAccount(): used to allocate a new account by GatewayServiceThread class by a device with Open() equal false,<br>
	/// Open: is true when communication is established between gateway and device,<br>
	/// ToString(): return a human-type string,<br>
	/// </summary>
	/// <seealso cref= Connector </seealso>
	/// <seealso cref= Gateway </seealso>
	public class Device : ILoggable
	{

		/// <summary>
		/// All I/O goes through the bridge, and Open reflects its state.
		/// </summary>
		private readonly IDeviceBridge bridge;
		private readonly DeviceConnector connector;
		private readonly int? key;
		private readonly Logger logger;
		private readonly BinBirth whois;
		private DeviceAccount account;
		private bool exit;

		/*
		 * Create new device using both Bridge and Information received by appropriate
		 * 
		 * @param key
		 * 	Key of device (it must be unique for each device)
		 * 
		 * @param bridge
		 * 	Bridge of the device connection
		 * 
		 * @param whois
		 * 	Information received from device using a WhoIs message
		 * 
		 * @param connector
		 * 	Connector holding the device
		 */
		public Device(int? key, IDeviceBridge bridge, BinBirth whois, DeviceConnector connector)
		{
			exit = false;
			this.whois = whois;
			this.key = key;
			this.bridge = bridge;
			this.connector = connector;

			// Builds its own logger, while the Logger property reads and writes the bridge's
			// logger instead.
			logger = (new Logger((int?)LoggingLevel.DEVICE, "Device")).newLoggerInstance();
			logger.DeviceID = (whois == null ? 0 : whois.DeviceID);
			// ToString and Description read bridge and whois, so every field must be assigned
			// before this call.
			logger.info(string.Format("NEW DEVICE \"{0}\" USING \"{1}\"..", ToString(), Description), ToString(), Description);
		}
		/// <summary>
		/// Get time when this device was born (sent a new registration message or on demand of gateway)
		/// </summary>
		/// <returns> Registration time </returns>
		public virtual DateTime BirthTime
		{
			get
			{
				System.DateTime? time = null;
				if (whois != null)
				{
					time = whois.SenderTime;
				}
				// Throws InvalidOperationException when whois is null or has no time.
				return time.Value;
			}
		}

		/// <summary>
		/// Gets a description about the Device.
		/// </summary>
		/// <returns> descriptions of the bridge and of the connector of the device </returns>
		public virtual string Description
		{
			get
			{
				AStringBuilder sb = new AStringBuilder();
				sb.Append("BRIDGE=").Append(bridge.Description);
				// The connector may be null, but the bridge must not be.
				sb.Append(", CONNECTOR=").Append(connector != null ? connector.Description : "NULL");
				return sb.ToString();
			}
		}

		/// <summary>
		/// Gets the IDevice registration ID.
		/// </summary>
		/// <returns> Device Registration ID </returns>
		public virtual int? DeviceID
		{
			get
			{
				int? deviceID = null;
				if (whois != null)
				{
					deviceID = whois.DeviceID;
				}
				return deviceID;
			}
		}

		/// <summary>
		/// Gets the last IDevice information received with the Whois message.
		/// </summary>
		/// <returns> Whois </returns>
		public virtual BinBirth Whois
		{
			get
			{
				return whois;
			}
		}

		/// <summary>
		/// Gets open status of comunication.
		/// </summary>
		/// <returns> True the device is open communication </returns>
		public virtual bool Open
		{
			get
			{
				return bridge.Open;
			}
		}

		/// <summary>
		/// Get unique Key of this IDevice, the key is the Connector IDevice storage key.<br>
		/// The IDevice key is unique for the gateway time, when the IDevice is closed connection
		/// then the IDevice is also removed from the Connector storage.<br>
		/// The Key can be NULL when the IDevice Connector is escape-IDevice that is an IDevice connected
		/// to gateway its hostname is known by gateway or <I>only-manager</I>.
		/// </summary>
		/// <returns> IDevice Key </returns>
		/// <seealso cref= Connector </seealso>
		public virtual int? Key
		{
			get
			{
				return key;
			}
		}

		/// <summary>
		/// Gets the last account instance from a server.<br>
		/// If the device is not more open communication then the account status is marked as
		/// disconnected.
		/// </summary>
		/// <returns> DeviceAccount </returns>
		public virtual DeviceAccount Account
		{
			get
			{
				// Reading this marks the account status as 1 once the device has closed, so a get
				// can change state.
				if (account != null && !Open)
				{
					account.Status = 1;
				}
				return account;
			}
			set {
				this.account = value;
			}
		}

		/// <summary>
		/// Get exit request completion
		/// </summary>
		/// <returns> true when the exit request is completed </returns>
		public virtual bool Exit
		{
			get
			{
				return exit;
			}
		}

		public Logger Logger
		{
			get
			{
				return bridge.Logger;
			}
			set
			{
				bridge.Logger = value;
			}
		}

		/// <summary>
		/// Creates and gets a new account instance
		/// </summary>
		/// <returns> DeviceAccount, it is NULL when the Whois Message was not received yet </returns>
		public virtual DeviceAccount newAccount()
		{
			// Returns null until a whois message has been received.
			DeviceAccount account = null;
			if (whois != null)
			{
				account = new DeviceAccount();
				account.populate(whois);

				try
				{
					if (connector != null)
					{
						account.GatewayID = connector.Gateway.Account.AccountID;
					}
				}
				catch (Exception)
				{
					account.GatewayID = null;
				}
				// Status 4 is set before the bridge fills its own fields, so the bridge can
				// override it.
				account.Status = 4;
				bridge.populateAccount(account);
			}
			return account;
		}

		/// <summary>
		/// Puts a message on site of device with same request-ID using this IDevice connection stream.
		/// </summary>
		/// <param name="messageType">
		///            Message Mode, can be: Message.GET or Message.RESPONSE
		/// </param>
		/// <param name="request">
		///            Network Binary IMessage </param>
		/// <returns> true when put done </returns>
		/// <seealso cref= Message </seealso>
		public virtual bool replyBinRequest(int? messageType, BinHeader request)
		{
			if (!Open)
			{
				logger.error(string.Format("DEVICE ALREADY DISCONNECTED TO REPLY REQUEST HAVING REQUESTID {0}!", request.RequestID), request.RequestID);
				return false;
			}
			logger.debug(string.Format("REPLING AT REQUESTID {0} HAVING MESSAGE \"{1}\"..", request.RequestID, request), request.RequestID, request);
			return bridge.replyBinRequest(messageType, request);
		}

		public override string ToString()
		{
			AStringBuilder sb = new AStringBuilder();
			sb.Append("#WHOIS ");
			if (whois == null)
			{
				sb.Append("?");
			}
			else
			{
				// Version 1 is shown as G1. A null or any other version is shown as G2.
				if ((whois.Version == null) || !whois.Version.Equals(1))
				{
					sb.Append("*G2* ");
				}
				else
				{
					sb.Append("*G1* ");
				}
				sb.Append("id=").Append(whois.DeviceID);
				sb.Append(", mac=").Append(whois.MacAddress);
				sb.Append(", fw=").Append(whois.FirmwareVersion);
			}
			if (Open)
			{
				sb.Append(" *OPENED*");
			}
			else
			{
				sb.Append(" *CLOSE*");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Puts a ASCII request on device using this IDevice connection stream.
		/// </summary>
		/// <param name="codePoint"> Code point is true when the message is the type {@link CommandMessage} </param>
		/// <param name="message">
		///            ASCII IMessage </param>
		/// <param name="args"> message arguments
		/// </param>
		/// <returns> true when put done </returns>
		public virtual bool put(bool codePoint, string message, params object[] args)
		{
			// The message is formatted first so that the disconnect error logs the final text.
			message = StringUtility.format(message, args);
			if (!Open)
			{
				logger.error(string.Format("DEVICE ALREADY DISCONNECTED TO PUT MESSAGE {0}!", message), message);
				return false;
			}
			logger.debug(string.Format("SEND MESSAGE {0}..", message), message);
			bool result = bridge.put(codePoint, message);
			logger.info(result, "SEND MESSAGE");
			return result;
		}

		public virtual BinHeader putBinRequest<M>(BinHeader request, System.Type messageClass) where M : GalviNia.message.bin.BinMessage
		{
			if (!Open)
			{
				logger.error(string.Format("DEVICE ALREADY DISCONNECTED TO PUT REQUEST HAVING REQUESTID {0}!", request.RequestID), request.RequestID);
				return null;
			}
			logger.debug(string.Format("PUTTING REQUESTID {0} HAVING MESSAGE \"{1}\"..", request.RequestID, request), request.RequestID, request);
			BinHeader result = bridge.putBinRequest<M>(request, messageClass);
			logger.info(string.Format("GETTING RESPONSE HAVING MESSAGE \"{0}\"..", result), result);
			return result;
		}

		public virtual bool fastTake(int maxTime)
		{
			if (!Open)
			{
				logger.error("DEVICE ALREADY DISCONNECTED TO FAST-TAKE MESSAGE!");
				return false;
			}
			return bridge.fastTake(maxTime);
		}

		public virtual BinHeader takeBinRequest<M>(System.Type messageClass) where M : GalviNia.message.bin.BinMessage
		{
			if (!Open)
			{
				logger.error("DEVICE ALREADY DISCONNECTED TO TAKE REQUEST!");
				return null;
			}
			// Passes BinMessage to the bridge instead of M, so the type argument has no effect.
			BinHeader result = bridge.takeBinRequest<BinMessage>(messageClass);
			logger.debug(string.Format("TAKING REQUEST HAVING MESSAGE \"{0}\"..", result), result);
			return result;
		}

		public virtual BinHeader takeBinRequest<M>(System.Type messageClass, int timeout) where M : GalviNia.message.bin.BinMessage
		{
			// Changes the bridge timeout for this one call and restores it afterward. An exception
			// skips the restore.
			int oldTimeout = bridge.Timeout;
			bridge.Timeout = timeout;
			BinHeader result = takeBinRequest<BinMessage>(messageClass);
			bridge.Timeout = oldTimeout;
			return result;
		}

		public virtual BinHeader takeBinMessage<M>(System.Type messageClass) where M : GalviNia.message.bin.BinMessage
		{
			if (!Open)
			{
				logger.error("DEVICE ALREADY DISCONNECTED TO TAKE MESSAGE!");
				return null;
			}
			BinHeader result = bridge.takeBinMessage<M>(messageClass);
			logger.info(string.Format("TAKING MESSAGE HAVING RESULT \"{0}\"..", result), result);
			return result;
		}

		public virtual BinHeader takeBinMessage<M>(System.Type messageClass, int timeout) where M : GalviNia.message.bin.BinMessage
		{
			int oldTimeout = bridge.Timeout;
			bridge.Timeout = timeout;
			BinHeader result = takeBinMessage<BinMessage>(messageClass);
			bridge.Timeout = oldTimeout;
			return result;
		}

		public virtual bool hasSameRequest(int? requestID, int? responseID)
		{
			return bridge.hasSameRequest(requestID, responseID);
		}

		public virtual bool putBinMessage(BinHeader header)
		{
			if (!Open)
			{
				logger.error(string.Format("DEVICE ALREADY DISCONNECTED TO PUT MESSAGE HAVING REQUESTID {0}!", header.RequestID), header.RequestID);
				return false;
			}
			bool result = bridge.putBinMessage(header);
			logger.debug(string.Format("PUTTING MESSAGE HAVING HEADER \"{0}\" AND RESULT {1}..", header, result), header, result);
			return result;
		}

		public virtual void dispose()
		{
			if (connector != null)
			{
				connector.removeDevice(key);
			}
		}

		/// <summary>
		/// Close the connection with the device.
		/// </summary>
		/// <param name="exit">
		///            True is really used because when false the gateway does not send
		///            the exit device message otherwise the gateway
		///            send the exit message to the device </param>
		/// <returns> true when the connection to device is normally closed </returns>
		public virtual bool close(bool exit)
		{
			bool result = true;
			try
			{
				logger.debug("CLOSING DEVICE COMMUNICATION");

				if (bridge.Open)
				{
					if (exit)
					{
						logger.info("PUTTING EXIT MESSAGE..");
						// The field records whether the exit message was sent, which the Exit
						// property reports.
						this.exit = bridge.putBinExitMessage();
						if (!this.exit)
						{
							logger.info("ERRORS DURING SENDING EXIT MESSAGE.");
						}
					}
					result = bridge.close();
					if (!result)
					{
						logger.error("ERRORS DURING CLOSING DEVICE COMMUNICATIOIN!");
					}
				}
				else
				{
					logger.error("DEVICE COMMUNICATION ALREADY CLOSED!");
				}
			}
			catch (Exception e)
			{
				logger.exception(e);
				logger.error("ERRORS CLOSING DEVICE COMMUNICATION DUE PREVIOUS ERRORS!");
				this.exit = false;
			}
			finally
			{
				// Runs even after an exception, so the device always leaves its connector.
				dispose();
			}
			// Tests the parameter, not the field, so this logs whenever close is called without an
			// exit request.
			if (!exit)
			{
				logger.error("ERRORS DURING COMMUNICATION, EXITING WITHOUT EXIT MESSAGE!");
			}
			return result;
		}

		public virtual BinHeader getBinHeader(BinMessage message, int? modifier, int? messageType)
		{
			return bridge.getBinHeader(message, modifier, messageType);
		}

		public virtual BinHeader getSetBinHeader(BinMessage message, int? messageType)
		{
			return bridge.getSetBinHeader(message, messageType);
		}

		public virtual BinHeader getGetBinHeader(BinMessage message, int? messageType)
		{
			return bridge.getGetBinHeader(message, messageType);
		}
	}
}
