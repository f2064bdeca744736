/*
 * Gives the message bridge a TCP transport through an EthernetIO channel, so a device can be
 * reached by dialing out or by accepting an incoming socket. The connect overloads check the
 * hostname and port, then pick a timeout: the connection's own value, else CONNECT_TIMEOUT, passed
 * through getTimeout. They then hand the attempt to the channel. The accept helpers block on the
 * channel's listener and return the socket or a factory-built client. The core request methods
 * pair each TCP exchange with a statistics message: putCoreRequest takes and acknowledges a
 * TcpGatewayStatistics after a response, and replyCoreRequest replies and then sends its own
 * Statistics and waits for a successful reply.
 */
using TorneLor.utility;
using GalviNia.account;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.tcp;
using GalviNia.service;
using GalviNia.utility;
using Sockets.Plugin;
using Sockets.Plugin.Abstractions;
using System;

namespace GalviNia.io.ethernet {

	public class EthernetBridge : MessageBridge<EthernetIO> {


		/// <summary>
		/// Backlog handed to EthernetIO.accept by both accept overloads.
		/// </summary>
		private const int BACKLOG = 1000;

		public const int CONNECT_TIMEOUT = 3000;

		private const int EXIT_DELAY = 1500;

		public const int MESSAGE_TIMEOUT = 5123;


		public EthernetBridge(EthernetIO channel) : base(channel) {
			// The instance timeout comes from the shared ServiceContext setting; CONNECT_TIMEOUT
			// and MESSAGE_TIMEOUT are separate constants and are not applied here.
			Timeout = ServiceContext.EthernetTimeout;
		}


		public EthernetBridge(Logger logger) : this(new EthernetIO(logger)) { }


		/// <summary>
		/// The cast requires a TcpSocketClient; any other ITcpSocketClient implementation throws
		/// InvalidCastException here.
		/// </summary>
		public EthernetBridge(Logger logger, ITcpSocketClient socket) : this(new EthernetIO(logger, (TcpSocketClient)socket)) { }


		public virtual ITcpSocketClient  Client { 
		
		
			get {
				return Communication.Client;
			}

	
		}


		public virtual ITcpSocketListener Server {


			get {
				return Communication.Server;
			}


		}


		public override int? getStatisticsType()
		{
			return 4;
		}


		/// <summary>
		/// Null while no listener has been started on the channel.
		/// </summary>
		public virtual string ServerInfo {


			get {
				string result = null;

				if (Communication.Server != null) {
					result = Communication.Server.ToString();
				}

				return result;

			}


		}


		public virtual string ClientInfo {


			get { 
				string result = null;

				if(Communication.Client != null) {
					result = Communication.Client.ToString();
				}


				return result;

			}


		}


		/// <summary>
		/// Null when there is no client, unlike EthernetIO.ClientHostAddress, which returns
		/// "NULL-HOST" in that case.
		/// </summary>
		public virtual string ClientHostAddress {


			get { 
				string result = null;

				if(Communication.Client != null) {
					result = Communication.Client.RemoteAddress;
				}

				return result;

			}

		}


		public virtual string ServerHostAddress {


			get {
				string result = null;

				if(Communication.ServerHostAddress != null) {
					result = Communication.Server.ToString();
				}


				return result;

			}





		}


		public int? StatisticsType {


			get {
				return 4;
			}


		}



		/// <summary>
		/// Hostname and Port are overwritten on every call. They get the remote endpoint while Open
		/// and null otherwise; if reading the endpoint throws, both are logged and reset to null. A
		/// null account returns right after the base call.
		/// </summary>
		public override void populateAccount(DeviceAccount account)
		{
			base.populateAccount(account);

			if (account == null) {
				return;
			}
		
		
			Logger logger = Logger;
				
			string hostname = null;
			int? port = null;

			// EthernetIO reports Open unless SocketUtility says the client connection was reset.
			if(Open) {

				try {
					hostname = ClientHostAddress;
					port = Client.RemotePort;
				} catch(Exception t) {
					logger.exception(t);
					hostname = null;
					port = null;

				}
				 	
			}
				
			account.Hostname = hostname;									
			account.Port = port;
		
		
		
		}

		public virtual void populateDeviceAccount(DeviceAccount account)
		{
			base.populateAccount(account);
		}





		/// <summary>
		/// The DeviceConnection built here has no Timeout, so connect falls back to CONNECT_TIMEOUT
		/// (3000) before getTimeout.
		/// </summary>
		public virtual bool connect(string hostname, int port) {
			DeviceConnection connection = new DeviceConnection();
			connection.Hostname = hostname;
			connection.Port = port;
			return connect(connection);
		}


		/// <summary>
		/// On a successful put, the caller is blocked for EXIT_DELAY (1500 ms) before true is
		/// returned; a failed put returns false at once.
		/// </summary>
		public virtual bool putExitRequest()
		{
			TcpMessage exit = new TcpExitMessage();
			TcpHeader request = newTcpRequest(1, exit);
			
			
			bool result = putMessage<TcpHeader, TcpMessage>(request);
			
			
			if(result) {
				MonitorUtility.sleeping(EXIT_DELAY);
			}
			
			
			return result;
		}


		/// <summary>
		/// retorna: 
		///     <see langword="true"/>  se conectado de forma bem sucedida,
		///     <see langword="false"/> em caso de erros no socket.
		/// </summary>
		public virtual bool connect(DeviceConnection connection, string proxyHost, int proxyPort) {
			bool result = false;

			string hostname = connection.Hostname;
			int? port = connection.Port;

			// Precondition for any attempt: a non-empty hostname and a port above zero. For
			// example, port 0 returns false without touching the socket.
			if ((hostname != null) && (hostname.Length > 0) && (port != null) && (port.Value > 0)) {


				int timeout = CONNECT_TIMEOUT;


				if(connection.Timeout != null) {
					timeout = connection.Timeout.Value;
				}

				// Example: a connection with no Timeout gives 3000, which is then passed through
				// getTimeout.
				timeout = getTimeout(timeout);

				// EthernetIO tries the proxy only after the direct connect fails, and only with a
				// non-empty proxyHost and a proxyPort above zero.
				result = Communication.connect(hostname, port.Value, proxyHost, proxyPort, timeout);

			}

			return result;

		}


		/// <summary>
		/// retorna: 
		///     <see langword="true"/>  se conectado de forma bem sucedida,
		///     <see langword="false"/> em caso de erros no socket.
		/// </summary>
		public override bool connect(DeviceConnection connection) {
			bool result = false;

			string hostname = connection.Hostname;
			int? port = connection.Port;

			if ((hostname != null) && (hostname.Length > 0) && (port != null) && (port.Value > 0)) {


				int timeout = CONNECT_TIMEOUT;


				if(connection.Timeout != null) {
					timeout = connection.Timeout.Value;
				}

				timeout = getTimeout(timeout);

				result = Communication.connect(hostname, port.Value, timeout);

			}

			return result;

		}


		public virtual ITcpSocketClient accept(int port, string hello) {
			return Communication.accept(port, BACKLOG, hello);
		}


		/// <summary>
		/// Returns null both when accept yields no socket and when the factory gives no worker; in
		/// the second case the accepted socket is disposed here so it does not stay open.
		/// </summary>
		public virtual ClientInstance<T, S, I> accept<T, S, I>(int port, IClientFactory<T, S, I> factory, string hello) where T : ServiceCommunication<S, I, T> where S : ServiceContext where I : ClientInstance<T, S, I> {
			Logger logger = Logger;
		
			ITcpSocketClient socket = Communication.accept(port, BACKLOG, hello);

			if (socket == null) {
				logger.error("RECEIVED UNDEFINED SOCKET AS INCOMING CONNECTION..");
				return null;
			}


			ClientInstance<T, S, I> worker = factory.getClientInstance(socket);

			if (worker == null) {
				try {
					socket.Dispose();
				} catch (Exception x) {
					logger.exception(x);
				}

				return null;
			}


			return worker;


		}



		public virtual GatewayCoreResponse putCoreRequest(TcpHeader request)
		{
			return putCoreRequest<TcpMessage>(request, null);
		}



		/// <summary>
		/// Wraps the binary header in a TcpTransportMessage and reuses its MessageType as the
		/// request type; GatewayCoreResponse.BinHeader unwraps it again.
		/// </summary>
		public virtual GatewayCoreResponse putCoreRequest(BinHeader header)
		{
			TcpTransportMessage msg = new TcpTransportMessage();
			msg.Message = header;
			
			
			TcpHeader request = newTcpRequest(header.MessageType, msg);

			return putCoreRequest(request);
		}



		public virtual GatewayCoreResponse putCoreRequest<M>(TcpHeader request, Type messageClass) where M : TcpMessage
		{
			GatewayCoreResponse result = null;

			
			TcpHeader response = null;
			TcpHeader statistics = null;
			
			
			// The statistics message is only awaited after a non-null response.
			response = putTcpRequest<M>(request, messageClass);
			
			if (response != null) {
				statistics = takeTcpMessage<M>(typeof(TcpGatewayStatistics));
				
				if (statistics != null) {
					// Acknowledges the statistics message; replyCoreRequest, which sends such
					// statistics with putTcpRequest, counts only a successful reply as success.
					replyRequest<TcpHeader, TcpMessage>(8, statistics);
				}
					
			}


			// Null when no response arrived. A response without statistics still gives a result,
			// whose hasStatistics is false.
			if(response != null) {
				result = new GatewayCoreResponse(response, statistics);
			}


			return result;


		}



		/// <summary>
		/// Statistics are started before waiting for the request; replyCoreRequest later reads
		/// Statistics and sends them back.
		/// </summary>
		public virtual TcpHeader takeCoreRequest<M>(Type messageClass) where M : TcpMessage
		{
		
			startStatistics();
			return takeTcpRequest<M>(messageClass);
		}

		/// <summary>
		/// A task Gateway pode responder o request original por um CHANNEL (SERIAL/ETHERNET) ou BLE.
		/// Enviando as estatísticas junto como resposta às tasks originadoras do request:
		/// </summary>
		public virtual bool replyCoreRequest<T>(int? messageType, T response) where T : TcpHeader
		{
		
			// The caller's MessageType on the response object is overwritten before sending.
			response.MessageType = messageType;
			bool result = replyTcpRequest(messageType, response);
			
			
			if(result) {
				
				BridgeStatistics statistics = Statistics;
				
				TcpGatewayStatistics gatewayStatistics = new TcpGatewayStatistics();
				gatewayStatistics.Statistics = statistics;
								
				
				
				TcpHeader request = newTcpRequest(1, gatewayStatistics);
				TcpHeader tcpGatewayResponse = putTcpRequest<TcpGatewayStatistics>(request, null);
				
				
				// The result turns false when the statistics round trip fails, even though the
				// reply itself was sent.
				result = (tcpGatewayResponse != null && tcpGatewayResponse.ResponseSuccess);
			}
			
			return result;
		}





	}

}
