// Stand-in for the core server that GatewayGSM registers with: core <port>. A plain stand-in: it
// answers each TcpRegistration (the gateway's, then each device link's) with a new account id
// and logs it; an exit message ends the connection. It does nothing more.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GalviNia.account;
using GalviNia.logger;
using GalviNia.message.tcp;
using GalviNia.service;

namespace Peers
{
	public sealed class CorePeer : IDisposable
	{
		private readonly Logger logger = new Logger(2, "CorePeer");
		private readonly TcpListener listener;
		private readonly List<Account> registered = new List<Account>();
		private int lastAccountID;

		/// <summary>Listens on 127.0.0.1:port (0: a free one).</summary>
		public CorePeer(int port)
		{
			// A link waits for its next request as long as it stays up.
			listener = Program.Listen(port, client => serve(new DeviceBridge(new SocketIO(client, logger)) { Timeout = 0 }));
			Port = ((IPEndPoint) listener.LocalEndpoint).Port;
		}

		public int Port { get; }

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
			using (var peer = new CorePeer(int.Parse(options[0])))
			{
				// The library's own log keeps to what the policy shows when console debug is off.
				ServiceContext.ConsoleCategoryMask = 1 << 3 | 1 << 4;
				Program.Log("core", "listening on 127.0.0.1:" + peer.Port);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}

		public void Dispose()
		{
			listener.Stop();
		}

		private void serve(DeviceBridge bridge)
		{
			while (bridge.Open)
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
