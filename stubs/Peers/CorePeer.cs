// Stand-in for the core server that GatewayGSM registers with: core <port>. A plain stand-in: it
// answers each TcpRegistration (the gateway's, then each device link's) with a new account id
// and logs it; an exit message ends the connection. It does nothing more.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalviNia.account;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.tcp;
using GalviNia.service;
using Sockets.Plugin;

namespace Peers
{
	public sealed class CorePeer : IDisposable
	{
		private readonly Logger logger = new Logger(2, "CorePeer");
		private readonly EthernetIO server;
		private readonly List<Account> registered = new List<Account>();
		private readonly int port;
		private int lastAccountID;
		private volatile bool stopped;

		public CorePeer(int port)
		{
			this.port = port;
			server = new EthernetIO(logger);
			new Thread(accept) { IsBackground = true, Name = "core" }.Start();
		}

		/// <summary>The accounts answered so far, in order, each with the id it was given.</summary>
		public IReadOnlyList<Account> Registered
		{
			get { lock (registered) { return registered.ToArray(); } }
		}

		public static int Run(string[] options)
		{
			if (options.Length != 1 || !int.TryParse(options[0], out _))
			{
				Console.Error.WriteLine("usage: Peers core <port>");
				return 2;
			}
			using (new CorePeer(int.Parse(options[0])))
			{
				// The library's own log keeps to what the policy shows when console debug is off.
				ServiceContext.ConsoleCategoryMask = 1 << 3 | 1 << 4;
				Program.Log("core", "listening on port " + options[0]);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}

		public void Dispose()
		{
			stopped = true;
			server.close();
		}

		private void accept()
		{
			while (!stopped)
			{
				var client = (TcpSocketClient) server.accept(port, 1, null);
				if (client != null)
				{
					Task.Run(() => serve(new EthernetBridge(logger, client)));
				}
			}
		}

		private void serve(EthernetBridge bridge)
		{
			while (!stopped && bridge.Open)
			{
				TcpHeader request = bridge.takeTcpRequest<TcpMessage>(null);
				if (request == null)
				{
					continue;
				}
				if (request.isExitMessage())
				{
					break;
				}
				TcpRegistration registration = request.getContent<TcpRegistration>();
				if (registration == null || registration.Account == null)
				{
					Program.Log("core", "takes " + request + ", not a registration: answers a failure");
					request.Message = new TcpGenericMessage();
					bridge.replyTcpRequest(64, request);
					continue;
				}
				string taken = registration.Account.ToString();
				registration.Account.AccountID = Interlocked.Increment(ref lastAccountID);
				lock (registered)
				{
					registered.Add(registration.Account);
				}
				Program.Log("core", "registration of " + taken + " state " + registration.StateID + ": account #" + registration.Account.AccountID);
				bridge.replyTcpRequest(8, request);
			}
			bridge.close();
		}
	}
}
