/*
 * Gateway device connector for TCP devices. One long-lived EthernetBridge listens on serverPort,
 * and each outgoing connection gets a fresh EthernetBridge. accept loops on the listener until a
 * socket arrives while incomingMutex is unlocked; a socket that arrives while it is locked is
 * disconnected and disposed, and waiting resumes. close shuts only the listening bridge.
 */
using TorneLor.io;
using TorneLor.utility;
using GalviNia.gateway;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.tcp;
using Sockets.Plugin;
using System;

namespace GalviNia.io.ethernet {
	public class EthernetConnector : DeviceConnector {
		private readonly string hello;

		private readonly EthernetBridge internet;

		private readonly int serverPort;


		public EthernetConnector(GatewayService<EthernetConnector, GatewayContextETH> gateway, int serverPort, string hello) : base(gateway) {
		
			this.hello = hello;
	
			// This bridge owns the listener. Accepted sockets are wrapped in new bridges, so
			// closing one of them does not stop listening.
			this.internet = new EthernetBridge(Logger)
			{
				Logger = Logger
			};
	
			this.serverPort = serverPort;
		}


		public virtual int ServerPort { get {
				return serverPort;
			} }


		public override string BridgeDescription { get {
				return internet.Description;
			} }


		protected internal override IDeviceBridge accept(LockMutex incomingMutex)
		{
			Logger logger = Logger;
		
			EthernetBridge socket = null;
		
			bool loopMustStop = false;
		
			while (!loopMustStop && (socket == null)) {
				
				logger.debug("WAITING FOR NEW DEVICE ETHERNET-CONNECTION..");
				
				// hello falls back to "ETHERNET-CONNECTOR", so EthernetIO.accept writes a greeting
				// line to every accepted socket before the lock is checked.
				TcpSocketClient socketClient = (TcpSocketClient)internet.accept(serverPort, hello == null ? "ETHERNET-CONNECTOR" : hello);

				
				// The lock is checked only after accept returns, so a socket is accepted and
				// greeted even when it will then be closed.
				if (incomingMutex.Lock) {

					try {
						logger.error(string.Format("FORCEFULLY CLOSING SOCKET \"{0}\" DUE INCOMING LOCK", socketClient), socketClient);
						
						socketClient.DisconnectAsync();
						socketClient.Dispose();
					
					} catch (Exception x) {
						logger.exception(x);
					}
						
				
				} else {
					
					socket = new EthernetBridge(logger, socketClient);
					socket.Logger = logger;


					loopMustStop = true;					
				}

			}

	
			return socket;
			
		}


		protected internal override bool close()
		{
			return internet.close();
		}


		protected internal override IDeviceBridge connect(DeviceConnection connection)
		{
			Logger logger = Logger;
			
			EthernetBridge socket = new EthernetBridge(logger);
			socket.Logger = logger;



			// A failed connect closes the bridge and returns null, so callers get either a
			// connected bridge or null.
			if (!socket.connect(connection)) {
				socket.close();
				socket = null;
			}

			
			return socket;
		}


	}
}
