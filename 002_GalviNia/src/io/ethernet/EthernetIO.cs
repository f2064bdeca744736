/*
 * TCP channel over Sockets.Plugin that holds at most one client socket and one listener. Its
 * streams come from the client, and refreshStreams rebinds them after each change of client.
 * connect first closes the current state, then tries the host directly and, if that fails, an
 * optional proxy, each attempt bounded by a wait timeout. accept starts the listener on its first
 * call, then blocks on a ManualResetEvent set by a one-shot ConnectionReceived handler. close
 * disconnects and disposes both sockets and nulls them.
 */
using TorneLor.utility;

using GalviNia.account;
using GalviNia.logger;
using GalviNia.utility;


using Sockets.Plugin;
using Sockets.Plugin.Abstractions;

using System;
using System.IO;
using System.Threading;

namespace GalviNia.io.ethernet {


	public class EthernetIO : ChannelIO, IDisposable {



		/// <summary>
		/// Reset before each wait in accept and Set by the handler when a connection arrives.
		/// </summary>
		private readonly ManualResetEvent waitConnection;


		private TcpSocketClient client;
		private TcpSocketListener server;

		/// <summary>
		/// Milliseconds. The default of 1000 is only stored; the streams get a value when SoTimeout
		/// is assigned.
		/// </summary>
		private int timeout;



		public EthernetIO(Logger logger) : base(logger) {

			this.server = null;
			this.client = null;

			this.waitConnection = new ManualResetEvent(false);

			timeout = 1000;

		}


		public EthernetIO(Logger logger, TcpSocketClient client) : this(logger) {
		
			// The setter runs refreshStreams, so InputStream and OutputStream now use this
			// client's streams.
			Client = client;

			timeout = 1000;
		}


		public virtual string ClientHostAddress {


			get {
				if (client != null) {
					return client.RemoteAddress;
				}


				return "NULL-HOST";

			}


		}


		public virtual int ClientPort {


			get {
				return client.RemotePort;
			}


		}


		public virtual string ServerHostAddress {


			get {
				return server.ToString();
			}


		}


		public virtual int ServerPort {


			get {
				return server.LocalPort;
			}


		}


		public override bool Open {


			get {
			
				// Decided only by SocketUtility.isConnectionReset on the client field; the
				// listener does not count.
				return !SocketUtility.isConnectionReset(client);
			}


		}


		public virtual TcpSocketClient Client {


			get {
				return client;
			}


			set {
				client = value;

				refreshStreams();

			}


		}


		public virtual ITcpSocketListener Server {


			get {
				return server;
			}


		}


		public override int SoTimeout {


			get {
				return timeout;
			}


			set {
				timeout = value;

				if (InputStream != null) {
					// Each stream gets the same value for both its read and its write timeout.
					InputStream.WriteTimeout = SoTimeout;
					InputStream.ReadTimeout = SoTimeout;
				}
				if (OutputStream != null) {
					OutputStream.WriteTimeout = SoTimeout;
					OutputStream.ReadTimeout = SoTimeout;
				}

			}


		}


		public override bool TcpCommunication { get {
				return true;
			} }


		public override Stream InputStream { get {
				return client?.ReadStream;
			} }


		public override Stream OutputStream { get {
				return client?.WriteStream;
			} }


		public override string Description {


			// Example: with both sockets present the result is "CLIENT=..., SERVER=..."; with
			// neither it is "*DISCONNECTED*". Concatenating with "" turns the builder into a
			// string.
			get {
					 AStringBuilder result = new AStringBuilder();
		
				if(client != null) {
					result.Append("CLIENT=").Append(client);
				}
				
				if(server != null) {
					
					if(result.Length != 0) result.Append(", ");
					
					
					result.Append("SERVER=").Append(server);
				}
				
				
				if(result.Length == 0) {
					result.Append("*DISCONNECTED*");
				}
				
				return result+"";

			}


		}


		public void Dispose()
		{
			close();
		}

		public bool isOpen()
		{
			return this.Open;
		}



		public virtual ITcpSocketClient accept(int port, int backlog, string hello) {
			
			Logger logger = Logger;
		
			TcpSocketClient result = null;

			try {
				
				// The listener is started once and kept across calls, so later accepts reuse it
				// and their port argument has no effect.
				if (server == null) {
					TcpSocketListener listener = new TcpSocketListener();
					try {
						// If starting fails, the listener is disposed and the rethrown exception
						// is caught below, so accept returns null.
						listener.StartListeningAsync(port).Wait();
					} catch (Exception) {
						listener.Dispose();
						throw;
					}
					server = listener;
					
				}

					
				EventHandler<TcpSocketListenerConnectEventArgs> accept = delegate(object sender, TcpSocketListenerConnectEventArgs args) {
					result = (TcpSocketClient)args.SocketClient;
					waitConnection.Set();
				};


				// Reset comes before subscribing so an earlier signal cannot release this wait,
				// and the handler is removed afterwards so one accept takes one connection.
				waitConnection.Reset();
				server.ConnectionReceived += accept;
				// WaitOne has no timeout, so the call blocks until a client connects.
				waitConnection.WaitOne();
				server.ConnectionReceived -= accept;

								
				// The greeting is written through a temporary EthernetIO on the accepted socket,
				// for example "[<now>] HELLO ETHERNET-CONNECTOR LISTENING ON PORT 5000.".
				if(hello != null && hello.Trim().Length > 0) {
					
					EthernetIO socket = new EthernetIO(logger, result);
					socket.putln(false, "[{0}] HELLO {1} LISTENING ON PORT {2}.", DateTime.Now, hello, port);
	
				}
									


			} catch (Exception x) {
				logger.exception(x);
				result = null;
			}


			

			return result;

		}




		/// <summary>
		/// retorna: 
		///     <see langword="true"/>  se conectado de forma bem sucedida,
		///     <see langword="false"/> em caso de erros no socket.
		/// </summary>
		public virtual bool connect(string url, int timeout) {

			// Expects "host:port" split at the first colon, so "device:5000" gives host "device"
			// and port 5000. Without a colon it returns false; a non-numeric port throws, is
			// logged and also gives false.
			int colon = url.IndexOf(':');

			if (colon < 0) {
				return false;
			}


			bool result = false;

			try {


				string hostname = url.Substring(0, colon);
				int port = int.Parse(url.Substring(colon + 1));

				result = connect(hostname, port, timeout);


			} catch (Exception x) {
				logger.exception(x);
				result = false;
			}



			return result;


		}


		public virtual bool connect(string host, int port, int timeout) {
			return connect(host, port, null, -1, timeout);
		}


		public virtual bool connect(string host, int port, string proxyHost, int proxyPort, int timeout) {

			Logger logger = Logger;

			try {
				// Any previous client and listener are closed first, so the instance holds one
				// connection at a time.
				close();
			} catch (Exception x) {
				logger.exception(x);
			}



			bool result = false;

			try {
				client = new TcpSocketClient();
				// Wait returns false when the timeout passes; the pending connect is then disposed.
				result = client.ConnectAsync(host, port).Wait(timeout);
				if (!result) client.Dispose();

			} catch (Exception x) {
				client.Dispose();
				logger.error(string.Format("CONNECT-EXCEPTION DURING HOST CONNECTION DUE \"{0}\"", x.Message), x.Message);
				logger.exception(x);

			}

			// The proxy is tried only when the direct attempt did not succeed.
			if (!result && proxyHost != null && proxyHost.Length > 0 && proxyPort > 0) {
				try {
					client = new TcpSocketClient();
					result = client.ConnectAsync(proxyHost, proxyPort).Wait(timeout);
					if (!result) client.Dispose();
					
				} catch (Exception x) {
					client.Dispose();
					logger.error(string.Format("CONNECT-EXCEPTION DURING PROXY HOST CONNECTION DUE \"{0}\"", x.Message), x.Message);
					logger.exception(x);
					
				}

			}

			// Streams are refreshed whether or not a connection was made.
			refreshStreams();

			return result;
		}


		private bool connect(ITcpSocketClient socket, object sockaddr, int timeout) {
			
			Logger logger = Logger;



			return false;


			
		}


		public override bool close() {
			base.close();

			Logger logger = Logger;

			bool result = true;

			try {

				// The client is disconnected only if it is not already reset, and the listener
				// only if present. Errors from either are swallowed so the other is still closed.
				if (!SocketUtility.isConnectionReset(client)) {
					
					try {
						client.DisconnectAsync().Wait();
						client.Dispose();
						
					} catch (Exception) {
						// Ignore messages when closing threads and channels
					}

				}
				
				
				
				if (server != null) {
				
					try {
						server.StopListeningAsync().Wait();
						server.Dispose();
						
					} catch (Exception) {
						// Ignore messages when closing threads and channels
					}

				}
				
				



			} catch (Exception x) {
				logger.exception(x);
				result = false;
			}

			// Both fields are nulled even after a failure, so the instance reports no sockets
			// after close.
			client = null;
			server = null;

			refreshStreams();

			return result;


		}



		public override bool hasTimeoutException()
		{
			return true;
		}





	}
}
