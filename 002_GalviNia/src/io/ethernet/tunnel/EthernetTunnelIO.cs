/*
 * Relays bytes between two local TCP ports: data read from the client on the entry port is written
 * to the client on the exit port, and data from the exit port goes back to the entry port. start
 * creates one SocketChannel and one ClientListener per port, each on a long-running task.
 * Listeners accept clients and pass them through onClientConnected to the channel for that port.
 * Channels read bursts and pass them through onTunnelData to the opposite channel. Main reads
 * tunnel definitions from EthernetTunnel.properties, starts each active one and then sleeps
 * forever.
 */
using TorneLor.utility;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.service;
using GalviNia.utility;
using Sockets.Plugin;
using System;
using System.Collections.Generic;

using TorneLor.propertie;

namespace GalviNia.io.ethernet.tunnel {
	public class EthernetTunnelIO : IEthernetTunnelListener {
		/// <summary>
		/// Largest number of byte values collected in one read burst.
		/// </summary>
		private readonly int BUFFER_LENGTH;

		/// <summary>
		/// Used as the socket read and write timeout of each channel, in milliseconds.
		/// </summary>
		private readonly int CHANNEL_TIMEOUT;

		private SocketChannel entryChannel;

		private readonly int entryPort;

		private SocketChannel exitChannel;

		private readonly int exitPort;

		private readonly Logger logger;




		public EthernetTunnelIO(Logger logger, int entryPort, int exitPort, int timeout, int bufferLen) {
			this.logger = logger;

			this.entryPort = entryPort;
			this.exitPort = exitPort;
			this.CHANNEL_TIMEOUT = timeout;
			this.BUFFER_LENGTH = bufferLen;

		}


		/// <summary>
		/// A port that is neither the entry nor the exit port is ignored.
		/// </summary>
		public virtual void onClientConnected(EthernetIO socket, int port)
		{
			SocketChannel channel = null;

			if (port == entryPort) {
				channel = entryChannel;
			} else if (port == exitPort) {
				channel = exitChannel;
			}


			if (channel != null) {
				channel.onClientConnected(socket, port);
			}
		}


		public virtual void onTunnelData(int[] data, int sourcePort)
		{
		
			SocketChannel channel = null;

			if (sourcePort == entryPort) {
				
				// Example: a burst read on entryPort is written to exitChannel.
				channel = exitChannel;
				
			} else if (sourcePort == exitPort) {
			
				channel = entryChannel;

			}


			if (channel != null) {
				channel.writeData(data);
			}
		}


		public virtual void start() {

			// A missing port (the property default is -1) logs an error and starts nothing.
			if (entryPort <= 0 || exitPort <= 0) {
				logger.error(string.Format("IVALID PORT (ENTRY={0}, EXIT={1}). EXITING !!", entryPort, exitPort), entryPort, exitPort);
				return;
			}


			// Turns off a process-wide debug flag held in ServiceContext.
			ServiceContext.DebugMessage = false;


			// Both channels exist before the listeners start, because onClientConnected routes
			// accepted clients to them.
			entryChannel = new SocketChannel(this, entryPort, this);
			exitChannel = new SocketChannel(this, exitPort, this);

			System.Threading.Tasks.Task.Factory.StartNew(entryChannel.run, System.Threading.Tasks.TaskCreationOptions.LongRunning);
			System.Threading.Tasks.Task.Factory.StartNew(exitChannel.run, System.Threading.Tasks.TaskCreationOptions.LongRunning);
			System.Threading.Tasks.Task.Factory.StartNew(new ClientListener(this, entryPort, this).run, System.Threading.Tasks.TaskCreationOptions.LongRunning);
			System.Threading.Tasks.Task.Factory.StartNew(new ClientListener(this, exitPort, this).run, System.Threading.Tasks.TaskCreationOptions.LongRunning);


			


		}


		public static void Main(string[] args) {

			BlockFileProperties tunnelFiles = new BlockFileProperties("EthernetTunnel.properties", true);
			tunnelFiles.execute();



			ICollection<string> files = tunnelFiles.Identifiers;

			if(files != null && files.Count > 0) {

				foreach(string propertieFilename in files) {

					FileProperties tunnelProperties = tunnelFiles.getPropertiesBlock(propertieFilename);

					if(tunnelProperties != null) {
						
						tunnelProperties.KeyInstance = "EthernetTunnel";
						
						
						// Defaults when keys are absent: Active false, both ports -1, Timeout
						// 1000, BufferLength 1024.
						if(tunnelProperties.getBooleanKey("%s.Active", false)) {
						
							new EthernetTunnelIO(new Logger(2, propertieFilename), tunnelProperties.getIntegerKey("%s.EntryPort", -1), tunnelProperties.getIntegerKey("%s.ExitPort", -1), tunnelProperties.getIntegerKey("%s.Timeout", 1000), tunnelProperties.getIntegerKey("%s.BufferLength", 1024)).start();
						}
					}
				}

				// start returns once a tunnel's channels run, so every active tunnel is started
				// before the program waits here for good.
				while (true) {
					MonitorUtility.sleeping(100000);

				}


			}





		}

		
		private class SocketChannel : TorneLor.id.IMonitorable  {
			
			private readonly EthernetTunnelIO outerInstance;

			/// <summary>
			/// Assigned from a listener task through onClientConnected while run reads it on the
			/// channel's own task.
			/// </summary>
			internal EthernetIO channel;

			internal readonly int port;

			internal readonly IEthernetTunnelListener tunnelListener;

			public SocketChannel(EthernetTunnelIO outerInstance, int port, IEthernetTunnelListener channelListener) {
				this.outerInstance = outerInstance;
				this.tunnelListener = channelListener;
				this.port = port;

			}


			public bool Working {
				get {
					return true;
				}
			}

			public bool forcefullyKill() {
				return true;
			}


			public virtual void run() {

				bool terminado = false;


				// No client is set at first, so the loop polls every 2000 ms until one is
				// assigned.
				bool channelOpened = (channel != null) && channel.Open;

				while (!terminado) {
					
					try {
						if(channelOpened) {

							// The timeout is reapplied on each pass because the client may have
							// been replaced.
							channel.SoTimeout = outerInstance.CHANNEL_TIMEOUT;


							int[] data = readBuffer(outerInstance.CHANNEL_TIMEOUT);
							// Keeps forwarding while each burst has data; readBuffer returns null
							// when no byte arrives before the timeout, which ends the inner loop.
							while(data != null && data.Length != 0) {
								
								logData(string.Format("RECEIVED DATA {0} ON PORT:{1}", data, port), data, port);
								
								tunnelListener.onTunnelData(data, port);
								
								data = readBuffer(outerInstance.CHANNEL_TIMEOUT);
							}


						}
					}catch(Exception) {
					}



					// Any exception from reading or forwarding is swallowed above, and the outer
					// loop goes on checking the channel.
					channelOpened = (channel != null) && channel.Open;

					if(!channelOpened) {
						MonitorUtility.sleeping(2000);
					}
				

				}

				
			}


			/// <summary>
			/// Collects bytes until takeByte returns -1 or the buffer is full. Example: with
			/// BUFFER_LENGTH 1024 and 1500 bytes pending, the first call returns 1024 values and
			/// the next the remaining 476. No byte at all gives null.
			/// </summary>
			internal virtual int[] readBuffer(int timeout) {
				
				if (channel == null) {
					return null;
				}


				int[] buffer = new int[outerInstance.BUFFER_LENGTH];

				int readed = takeByte(timeout);
				int index = 0;

				while (readed > -1 && index < buffer.Length) {

					buffer[index] = readed;

					readed = takeByte(timeout);
					index++;
				}


				int[] result = null;

				if (index > 0) {
					result = new int[index];
					System.Array.Copy(buffer, 0, result, 0, index);
				}


				return result;

			}


			internal virtual int takeByte(int timeout)
			{
				int result = -1;

				try
				{
					// ReadByte returns -1 at end of stream; a read timeout or other failure throws
					// and is also turned into -1.
					result = channel.InputStream.ReadByte();
				}
				catch(Exception)
				{
					result = -1;
				}

				return result;
			}



			public virtual void writeData(int[] data) {

				// Data is dropped when this side has no open client.
				if (channel != null && channel.Open) {

					logData(string.Format("WRITING DATA {0} TO PORT:{1}", data, port), data, port);
					
					
					for (int i = 0; i < data.Length; i++) {
						// Each int is written with its own putByte call.
						channel.putByte(data[i]);
					}
				}



			}


			/// <summary>
			/// The first client is taken as is. A later client replaces the current one only if
			/// closing the current one succeeds; otherwise the error is logged and the new client
			/// is not used.
			/// </summary>
			public virtual void onClientConnected(EthernetIO channel, int port) {

				
				if (this.channel == null) {
					outerInstance.logger.debug(string.Format("FIRST CONNECTION FROM CLIENT {0} ON PORT {1}", channel.ClientHostAddress, port), channel.ClientHostAddress, port);
					
					this.channel = channel;
					return;
				}



				outerInstance.logger.debug(string.Format("NEW CONNECTION, TRYING TO CLOSE PREVIOUS CLIENT ON PORT {0}", port), port);
				
				if(this.channel.close()) {
					
					outerInstance.logger.debug(string.Format("NEW CONNECTION ACCEPTED FROM CLIENT {0} ON PORT {1}", channel.ClientHostAddress, port), channel.ClientHostAddress, port);
					
					this.channel = channel;
					return;
				
				}
				

				outerInstance.logger.error(string.Format("ERRORS CLOSING OLD CLIENT. REJECTING NEW CONNECTION FROM CLIENT {0} ", channel.ClientHostAddress), channel.ClientHostAddress, port);

					
				
			}


			internal virtual void logData(string phrase, int[] data, int port)
			{
				
				AStringBuilder buffer = new AStringBuilder();
				
				string line;

				if(data != null && data.Length > 0)
				{
					
					foreach(int x in data)
					{
						// Values are appended without a separator, so {1, 23} is logged as "123".
						buffer.Append(x);
					}
					
					
				}
				
				line = buffer+"";
				
				
				outerInstance.logger.debug(phrase, line, port);

				
			}





		}


		private class ClientListener : TorneLor.id.IMonitorable  {
			
			private readonly EthernetTunnelIO outerInstance;

			internal readonly int port;

			internal readonly IEthernetTunnelListener tunnelListener;
			public ClientListener(EthernetTunnelIO outerInstance, int port, IEthernetTunnelListener clientListener) {
				this.outerInstance = outerInstance;
				this.port = port;
				this.tunnelListener = clientListener;


			}


			public bool Working {
				get {
					return true;
				}
			}

			public bool forcefullyKill() {
				return true;
			}


			public void run()
			{
				
				// One EthernetIO per listener; its listener socket starts on the first accept and
				// is reused afterwards.
				EthernetIO io = new EthernetIO(outerInstance.logger);

				TcpSocketClient socketClient = null;

				bool exit = false;

				outerInstance.logger.debug(string.Format("LISTENING ON PORT {0} ON LOCALHOST..", port), port);
				
				while(!exit){


					try {
						// No greeting is sent to tunnel clients because hello is null.
						socketClient = (TcpSocketClient)io.accept(port, 1000, null);

						// A failed accept returns null; the loop waits 2000 ms and tries again.
						if (socketClient == null) {
							MonitorUtility.sleeping(2000);
							continue;
						}

					
						EthernetIO clientIO = new EthernetIO(outerInstance.logger, socketClient);
					
						tunnelListener.onClientConnected(clientIO, port);
						
					} catch(Exception x) {
						outerInstance.logger.error(string.Format("EXCEPTION WHILE LISTENING ON PORT:{0}", port), port);
						outerInstance.logger.exception(x);
						// An exception reaching here ends this port's listening loop for good.
						exit = true;
					}
				}


			}
			

		}


	}


	
}
