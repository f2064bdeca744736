/*
 * Serves an application's request to reach a device: it acknowledges the request, then tries the
 * eligible gateways one at a time until one connects to the device or the reply limit runs out,
 * reporting each state change back to the application. Gateways are filtered by scope mask and
 * status, sorted by GatewayComparator and held in a stack that is reloaded when it empties, so
 * later attempts cycle through the list again. Between attempts the loop sleeps RETRY_DELAY
 * milliseconds. After the loop, the outcome is confirmed to the application, and both bridges are
 * then handed to an ApplicationGatewayMediator whose execute call runs before getResponse returns.
 * getResponse always returns null, and ReplyClosing is true only when the connection data was
 * missing.
 */
using System;
using System.Collections.Generic;
using GalviNia.account;
using GalviNia.core;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.mediator;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.mask;
using GalviNia.message.tcp;
using GalviNia.message.txt;
using TorneLor.utility;

namespace GalviNia.action.core
{
	public class CoreDeviceConnection : CoreApplicationResponse<TcpDeviceConnection>
	{
		/// <summary>
		/// Pause in milliseconds before every attempt except the first.
		/// </summary>
		private const int RETRY_DELAY = 2000;

		/// <summary>
		/// cTor.
		/// </summary>
		public CoreDeviceConnection(CoreInstance instance,TcpHeader header) : base(instance,header,false)
		{

		}

		protected internal override System.Type MessageClass { get; } = typeof(TcpDeviceConnection);

		public bool ReplyClosing { get; private set; }

		protected internal override TcpMessage getResponse(TcpDeviceConnection input, EthernetBridge application, EthernetBridge gateway, account.DeviceAccount device, Logger logger)
		{
			// Set before any check, so the instance is in transparent mode even on the early
			// returns below.
			Instance.Transparent = true;

			DeviceConnection connection = input.Connection;

			if (!connection.hasData())
			{
				logger.error(string.Format("CONNECTING FAILURE AT \"{0}\" DUE MISSING CONNECTION DATA!", input.Connection), input.Connection);
				// The only path that leaves ReplyClosing true; every path past the data check
				// resets it to false.
				ReplyClosing = true;
				return null;
			}

			ReplyClosing = false;

			TcpHeader tcpMessage = Header;
			// The incoming header is reused as the acknowledgement, so its message type is
			// overwritten before it is replied and again before it is resent after the loop.
			tcpMessage.GenericMessageType = 8;


			bool success = application.replyRequest<TcpHeader, TcpMessage>(8, tcpMessage);

			if (!success)
			{

				logger.error("ABORTING DEVICE CONNECTION DUE UNABLE " + string.Format("TO SEND APPLICATION CONFIRMATION OF REQUEST \"{0}\"", tcpMessage), tcpMessage);

				application.putExitRequest();

				application.close();
				return null;
			}

			// A missing or non-positive MaxReplies falls back to a single attempt; for example
			// MaxReplies = 0 or -3 both give 1.
			int maximumReplies = input.MaxReplies.HasValue? input.MaxReplies.GetValueOrDefault(): 1;
			if (maximumReplies <= 0)
			{
				maximumReplies = 1;
			}

			/// connect to the GatewayAccount.. in this mode we have more replies..
			/// until the device accept the connection..
			int replyCounter = 1;
			Stack<GatewayAccount> stack = null;

			// With no scope mask given, ~0 sets every bit and is passed to each gateway's
			// hasScopeMask check.
			int scopeMask = input.ScopeMask.HasValue ? input.ScopeMask.GetValueOrDefault() : ~0;

			bool firstConnection = true;

			bool connectionClosed = false;
			// connectionClosed holds the result of deviceConnection and becomes true once a
			// gateway connects and the device accepts, which ends the loop; otherwise the loop
			// stops after maximumReplies attempts.
			while (!connectionClosed && replyCounter <= maximumReplies)
			{
				if (!firstConnection)
				{
					MonitorUtility.sleeping(RETRY_DELAY);
				}

				firstConnection = false;

				logger.info(string.Format("TRYING #{0}/{1} DEVICE CONNECTION FOR DEVICE \"{2}\"..", replyCounter, maximumReplies, connection), replyCounter, maximumReplies, connection);

				// The stack is reloaded when empty, so with three replies and two gateways A and
				// B, the attempts go A, B, then A again; the device account is fetched again on
				// each reload.
				if (stack == null || stack.Count == 0)
				{
					device = getDevice(connection.DeviceID);

					// Hostname and port are copied from the stored device account only when the
					// request did not supply a hostname.
					if (string.IsNullOrEmpty(connection.Hostname))
					{
						connection.Hostname = device.Hostname;
						connection.Port = device.Port;
					}

					stack = getStackGateways(scopeMask);

					if (stack == null || stack.Count == 0)
					{
						logger.error(string.Format("CONNECTION FAILURE AT \"{0}\" DUE UNABLE TO ", connection) + string.Format("LOAD AVAILABLES GATEWAYS USING SCOPEMASK={0}!", scopeMask), connection, scopeMask);

						// Reports message type 64 with state 16 and no gateway, then closes the
						// application bridge.
						bool sentState = putDeviceConnection(application, 64, 16, null, device);

						if (!sentState)
						{
							logger.error("ERRORS DURING SENDING STATE UNAVAILABLE AT APPLICATION DUE NO AVAILABLES GATEWAYS FOUND!");
						}

						application.putExitRequest();

						application.close();

						return null;
					}
				}
				/// DEVICE ALREADY CONNECTED OR CONNECTING..-----------------------------------------------
				if (device.hasStatus(4) || device.hasStatus(2))
				{
					bool sentState = putDeviceConnection(application, 64, 8, null, device);

					if (!sentState)
					{
						logger.error("ERRORS DURING SENDING STATE BUSY AT APPLICATION DUE DEVICE ALREADY CONNECTED OR BUSY!");

						application.putExitRequest();

						application.close();
					}

					return null;
				}
				/// CONNECTING TO DEVICE..---------------------------------
				GatewayAccount gatewayDevice = stack.Pop();

				string gatewayHostname = gatewayDevice.Hostname;
				// A missing gateway port becomes 0, though getStackGateways only keeps gateways
				// whose port is above 0.
				int gatewayPort = gatewayDevice.Port.HasValue ? gatewayDevice.Port.GetValueOrDefault() : 0;

				// Announces the attempt to the application as message type 8 with state 1 before
				// connecting; if that fails the application bridge is closed and no connection is
				// tried.
				bool sentState1 = this.putDeviceConnection(application, 8, 1, gatewayDevice, device);

				if (!sentState1)
				{
					logger.error("CONNECTION ABORTED DUE ERRORS DURING SENDING " + "STATE CONNECTING AT APPLICATION");
					application.close();
					return null;
				}

				logger.debug(string.Format("CONNECTING AT GATEWAY {0}:{1} ON PROGRESS..", gatewayHostname, gatewayPort), gatewayHostname, gatewayPort);

				connectionClosed = this.deviceConnection(gateway, gatewayHostname, gatewayPort, connection);

				if (!connectionClosed)
				{
					logger.error(string.Format("UNABLE TO CONNECT AT DEVICE \"{0}\" ", connection) + string.Format("USING GATEWAT {0}:{1}", gatewayHostname, gatewayPort), connection, gatewayHostname, gatewayPort);
				} else
				{
					logger.info(string.Format("WOW! SUCCESSFULLY CONNECTED AT DEVICE \"{0}\" ", connection) + string.Format("USING GATEWAY {0}:{1}", gatewayHostname, gatewayPort), connection, gatewayHostname, gatewayPort);
				}

				/// SEND THE STATE OF THE GATEWAY..----------------------
				int gateWayState = (connectionClosed ? 2 : 4);

				bool sentState2 = putDeviceConnection(application, gateWayState, gateWayState, gatewayDevice, device);

				if (!sentState2)
				{
					logger.error("DEVICE CONNECTING ABORTED DUE UNABLE TO CONFIRM" + string.Format(" STATE CHANGING OF DEVICE \"{0}\" ON GATEWAY \"{1}\"..", device, gatewayDevice), device, gatewayDevice);

					gateway.close();
					application.close();
				}

				replyCounter++;
			}
			logger.debug("EXITING FROM DEVICE CONNECTION LOOP..");

			if (!connectionClosed)
			{
				logger.error("DEVICE CONNECTING ABORTED DUE REPLIES %d EXCEEDED", maximumReplies);
				putExitRequest();
				gateway.close();
				application.close();
			}
			else
			{
				/// SEND ACK FOR THE LAST CONNECTION..--------------------------
				application.newTcpRequest<TcpMessage, TcpHeader>(new TcpGenericMessage()).MessageType = 8;

				// Resends the reused header, whose GenericMessageType is 8; only if that send
				// succeeds is the device stored on the instance.
				connectionClosed = application.putTcpMessage(tcpMessage);

				if (!connectionClosed)
				{
					logger.error("DEVICE CONNECTING ABORTED FAILURE OF ACK CONNECTION CONFIRMATION");
					putExitRequest();
					gateway.close();
					application.close();
				}
				else
				{
					logger.debug(string.Format("ACTIVATING CORE TRANSPARENT MODE ON DEVICE \"{0}\"..", device), device);
					Instance.Device = device;
				}
			}

			// Reached after the loop on both the failure and the success branch.
			ApplicationGatewayMediator mediator = new ApplicationGatewayMediator(application, gateway, logger);

			mediator.execute();

			
			ReplyClosing = false;
			return null;
		}

		/// <summary>
		/// Builds a TcpDeviceConnection carrying the state, device and gateway (null when no
		/// gateway applies), wraps it in a header of the given message type and returns whether
		/// putMessage reported success.
		/// </summary>
		private bool putDeviceConnection(EthernetBridge application, int messageType, int connectionState, GatewayAccount gateway, DeviceAccount device)
		{
			TcpDeviceConnection messageConnection = new TcpDeviceConnection();
			messageConnection.ConnectionState = connectionState;
			messageConnection.Device = device;
			messageConnection.Gateway = gateway;

			TcpHeader compositedStateMessage = application.newTcpRequest<TcpMessage, TcpHeader>(messageConnection);
			compositedStateMessage.MessageType = messageType;

			return application.putMessage<TcpHeader, TcpMessage>(compositedStateMessage);
		}

		/// <summary>
		/// Returns true only when the socket connects and the gateway's core response to the
		/// TcpDeviceConnection request exists and reports success.
		/// </summary>
		private bool deviceConnection(EthernetBridge gateway, string hostname, int port, DeviceConnection connection)
		{
			bool success = gateway.connect(hostname, port);

			if (success)
			{
				TcpDeviceConnection message = new TcpDeviceConnection();
				message.Connection = connection;

				TcpHeader deviceConnectionRequest = gateway.newTcpRequest<TcpMessage, TcpHeader>(message);

				GatewayCoreResponse response = gateway.putCoreRequest<TcpMessage>(deviceConnectionRequest, null);

				success = response != null && response.ResponseSuccess;
			}

			return success;
		}

		/// <summary>
		/// When the account manager has no entry for the ID, a new account with that ID and Status
		/// 0 is returned, so the caller receives an object rather than null from this method.
		/// </summary>
		private DeviceAccount getDevice(int? deviceID)
		{
			DeviceAccount device = CoreContext.AccountManager.getDevice(deviceID);

			if (device == null)
			{
				device = new DeviceAccount();
				device.DeviceID = deviceID;
				device.Status = 0;
			}

			return device;
		}

		/// <summary>
		/// Keeps gateways that are non-null, match the scope mask, do not have status 2, and have a
		/// non-empty hostname and a port above 0; after sorting they are pushed from last to first,
		/// so the first sorted gateway is popped first.
		/// </summary>
		private Stack<GatewayAccount> getStackGateways(int scopeMask)
		{
			AccountManager manager = CoreContext.AccountManager;

			List<GatewayAccount> listGateways = new List<GatewayAccount>();

			List<GatewayAccount> accountList = manager.ListGateways;

			foreach (GatewayAccount against in accountList)
			{
				if (against != null && against.hasScopeMask(scopeMask) && !against.hasStatus(2))
				{
					string hostname = against.Hostname;
					int? port = against.Port;

					if (hostname != null && hostname.Length > 0 && port != null && port > 0)
					{
						listGateways.Add(against);
					}
				}
			}

			GatewayComparator comparator = new GatewayComparator(this);
			listGateways.Sort(comparator);

			Stack<GatewayAccount> stack = new Stack<GatewayAccount>();

			// For sorted orders 1, 2, 3 the pushes are 3, 2, 1, so Pop returns the order-1 gateway
			// first.
			for (int index = listGateways.Count -1; index >= 0 ; index--)
			{
				GatewayAccount item = listGateways[index];
				stack.Push(item);
			}

			accountList.Clear();
			listGateways.Clear();

			return stack;
		}

		private class GatewayComparator : IComparer<GatewayAccount>
		{
			private readonly CoreDeviceConnection outerInstance;

			internal GatewayComparator(CoreDeviceConnection outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// Orders gateways by ascending Order, breaking ties so that the more recent LastUpdate
			/// comes first; any exception, such as a null Order, is logged and yields -1.
			/// </summary>
			public virtual int Compare(GatewayAccount o1, GatewayAccount o2)
			{
				int result = ReferenceEquals(o1, o2) ? 0 : -1;

				try
				{
					if (result != 0)
					{
						result = o1.Order.Value.CompareTo(o2.Order.Value);

						if (result == 0)
						{
						DateTime t1 = o1.LastUpdate;
						long? lastUpdate1 = new long?(t1.Ticks);

						DateTime t2 = o2.LastUpdate;
						long? lastUpdate2 = new long?(t2.Ticks);

							// Operands are swapped, making the comparison descending by time: a
							// gateway updated later sorts ahead of one updated earlier.
							result = lastUpdate2.Value.CompareTo(lastUpdate1.Value);
						}
					}
				}

				catch (Exception e)
				{
				  LoggingException.exception(e);
				  result = -1;
				}

				return result;
			}
		}
	}
}
