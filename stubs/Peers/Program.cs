// Stand-ins for the peers the app talks to, which these machines lack: one program, one file a peer.
// dotnet run --project stubs/Peers -- <peer> <options>; each peer listens on 127.0.0.1 and logs
// what it takes and gives on standard error.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Peers
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string[] options = args.Length > 0 ? args[1..] : args;
			switch (args.Length > 0 ? args[0] : "")
			{
				// peers: one case each
				case "cloud": return CloudPeer.Run(options);
				case "device": return DevicePeer.Run(options);
				case "server": return ServerPeer.Run(options);
				case "core": return CorePeer.Run(options);
				case "modem": return ModemPeer.Run(options);
				default:
					Console.Error.WriteLine("usage: Peers <cloud|server|device|core|modem> <options>");
					return 2;
			}
		}

		/// <summary>Listens on 127.0.0.1:port (0: a free one) and serves each connection on its own
		/// thread, until the listener stops.</summary>
		public static TcpListener Listen(int port, Action<TcpClient> serve)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					TcpClient client;
					try
					{
						client = listener.AcceptTcpClient();
					}
					catch (Exception)
					{
						return;
					}
					new Thread(() => serve(client)) { IsBackground = true }.Start();
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		/// <summary>Writes one line of the peer's log on standard error.</summary>
		public static void Log(string peer, string text)
		{
			Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + peer + ": " + text);
		}
	}
}
