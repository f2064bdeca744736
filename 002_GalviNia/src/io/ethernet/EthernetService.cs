/*
 * Base for a service that runs its subclass's doProcess on a dedicated thread and owns one
 * EthernetBridge. execute starts a thread named after the concrete type on run. run sets alive,
 * calls doProcess, always closes the bridge in finally, then clears alive. Subclasses supply
 * Version and doProcess.
 */
using TorneLor.id;
using GalviNia.logger;
using GalviNia.utility;
using Sockets.Plugin.Abstractions;

using System;

namespace GalviNia.io.ethernet {
	
	/// <summary>
	/// Apresenta o serviço utilizando Sockets para Ethernet.
	/// </summary>
	public abstract class EthernetService : IMonitorable, ICommand, ILoggable {


		private const string LOCALHOST_NAME = "localhost";
		private const string LOCALHOST_ADDRESS = "127.0.0.1";


		/// <summary>
		/// Static, so all instances draw from one counter; genRequestID pre-increments it, which
		/// makes the first id 1.
		/// </summary>
		private static int REQUESTID = 0;


		private readonly EthernetBridge ethernet;


		public EthernetService(int sourceID, string filename, int serverPort)
		{
			
			this.Logger = new Logger(sourceID, filename);
			
			this.ServerPort = serverPort;
			this.ethernet = new EthernetBridge(new EthernetIO(Logger));
			this.ethernet.Logger = Logger;
		
		}



		protected internal abstract string Version { get; }



		private bool alive;



		public virtual bool Alive
		{
			get {
				return alive;
			}
		}

		public virtual int ServerPort { get; }


		public virtual EthernetBridge Ethernet { 
		
			get {
				return ethernet;
			}
		
		
		}


		public virtual void execute() {
			new System.Threading.Thread(run) { Name = GetType().Name }.Start();
		}


		public Logger Logger { get; set; }


		public bool Working {
			get {
				return true;
			}
		}

		public bool forcefullyKill() {
			return true;
		}

		protected internal static int? genRequestID() {
			return ++REQUESTID;
		}

		protected internal virtual bool isLocalhost(ITcpSocketClient socket)
		{
			string hostname = socket.RemoteAddress;

			return hostname.Equals(LOCALHOST_NAME, StringComparison.CurrentCultureIgnoreCase) || hostname.Equals(LOCALHOST_ADDRESS, StringComparison.CurrentCultureIgnoreCase);

			
		}


		protected internal abstract void doProcess(Logger logger);

		public virtual bool close() {
			return ethernet.close();
		}

		public virtual void run()
		{
			Logger.info(string.Format("START MAIN-PROCESS \"{0}\" WITH VERSION {1}..", GetType().Name, Version), GetType().Name, Version);
			
			try {
				alive = true;			
				doProcess(Logger);

			} catch(Exception x) {
				
				Logger.exception(x);
				Logger.error("FATAL ERRORS DURING MAIN-PROCESS! TRYING TO STOPPING SERVICE..");
					
			} finally {
				// The bridge is closed whether doProcess returns normally or throws.
				close();
			}
		
			// Alive turns false only after close has run.
			alive = false;
			Logger.info(string.Format("EXIT MAIN-PROCESS \"{0}\" WITH VERSION {1}..", GetType().Name, Version), GetType().Name, Version);
		
		}


	}
}
