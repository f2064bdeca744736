// Stand-in for the GSM modem on GatewayGSM's serial port, reached as host:port (serial over
// Ethernet, as the gateway's COM transport takes it): modem <port> [device host:port]. A plain
// stand-in: it answers the AT commands GsmModem sends as a ready modem whose SIM is unlocked, with
// verbose result codes and echo as ATE sets it. Given a device address, a call comes in once the
// gateway has set how the modem answers (ATS0): it rings until the gateway answers (ATA), then
// connects to the device and relays bytes both ways between the line and the device, until the
// gateway escapes (+++ after a pause) and hangs up (ATH) or the device closes (NO CARRIER). One
// call a run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Peers
{
	public sealed class ModemPeer : IDisposable
	{
		private const string PEER = "modem";
		private static readonly Regex SETTING = new Regex(@"^AT(V1|X\d|S0=\d+|S7=\d+|\+CMEE=[012]|\+CRC=[01]|\+IPR=\d+)$");

		private readonly TcpListener listener;
		private readonly string device;
		private readonly List<TcpClient> lines = new List<TcpClient>();
		private bool echo = true;
		private bool called;

		public int Port { get; }

		/// <summary>Listens on 127.0.0.1:port (0: a free one); device is host:port or null.</summary>
		public ModemPeer(int port, string device)
		{
			this.device = device;
			listener = Program.Listen(port, line =>
			{
				lock (lines)
				{
					lines.Add(line);
				}
				new Line(this, line).serve();
			});
			Port = ((IPEndPoint) listener.LocalEndpoint).Port;
		}

		public static int Run(string[] options)
		{
			if (options.Length < 1 || !int.TryParse(options[0], out int port))
			{
				Console.Error.WriteLine("usage: Peers modem <port> [device host:port]");
				return 2;
			}
			using (var peer = new ModemPeer(port, options.Length > 1 ? options[1] : null))
			{
				Program.Log(PEER, "listening on 127.0.0.1:" + peer.Port + (peer.device == null ? "" : ", calls from the device at " + peer.device));
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}

		public void Dispose()
		{
			listener.Stop();
			lock (lines)
			{
				lines.ForEach(line => line.Dispose());
			}
		}

		/// <summary>One opening of the serial port: command mode, and data mode while a call is up.</summary>
		private sealed class Line
		{
			private readonly ModemPeer modem;
			private readonly TcpClient line;
			private readonly Stream stream;
			private readonly StringBuilder command = new StringBuilder();
			private volatile TcpClient call;
			private volatile bool dataMode;
			private bool answerModeSet;
			private bool ringing;
			private int plus;
			private DateTime lastInput = DateTime.Now;
			private DateTime lastRing = DateTime.MinValue;

			internal Line(ModemPeer modem, TcpClient line)
			{
				this.modem = modem;
				this.line = line;
				stream = line.GetStream();
			}

			internal void serve()
			{
				Program.Log(PEER, "port opened");
				var buffer = new byte[4096];
				try
				{
					while (true)
					{
						if (!line.Client.Poll(200000, SelectMode.SelectRead))
						{
							ring();
							continue;
						}
						int n = stream.Read(buffer, 0, buffer.Length);
						if (n <= 0)
						{
							break;
						}
						for (int i = 0; i < n; i++)
						{
							take(buffer[i]);
						}
					}
				}
				catch (Exception)
				{
				}
				hangup();
				line.Dispose();
				Program.Log(PEER, "port closed");
			}

			private void take(byte data)
			{
				DateTime now = DateTime.Now;
				bool pause = (now - lastInput).TotalMilliseconds >= 900;
				lastInput = now;
				if (dataMode)
				{
					// The escape: "+++" after a pause; held '+' go on to the device when other data follows.
					if (data == '+' && (plus > 0 || pause))
					{
						if (++plus == 3)
						{
							plus = 0;
							dataMode = false;
							answer("+++", "OK");
						}
						return;
					}
					var relay = new List<byte>();
					for (; plus > 0; plus--)
					{
						relay.Add((byte) '+');
					}
					relay.Add(data);
					try
					{
						call.GetStream().Write(relay.ToArray());
					}
					catch (Exception)
					{
						lostCarrier();
					}
					return;
				}
				if (data == '\n')
				{
					return;
				}
				if (modem.echo)
				{
					write(new[] { data });
				}
				if (data != '\r')
				{
					command.Append((char) data);
					return;
				}
				string text = command.ToString();
				command.Clear();
				int at = text.IndexOf("AT", StringComparison.OrdinalIgnoreCase);
				if (at >= 0)
				{
					execute(text.Substring(at).Trim());
				}
			}

			private void execute(string text)
			{
				string at = text.ToUpperInvariant();
				if (at == "AT" || SETTING.IsMatch(at))
				{
					answerModeSet |= at.StartsWith("ATS0=");
					answer(text, "OK");
				}
				else if (at == "ATE0" || at == "ATE1")
				{
					modem.echo = at == "ATE1";
					answer(text, "OK");
				}
				else if (at == "AT+CPIN?")
				{
					answer(text, "+CPIN: READY", "OK");
				}
				else if (at == "AT+CLCK=\"SC\",2")
				{
					answer(text, "+CLCK: 0", "OK");
				}
				else if (at == "ATH")
				{
					hangup();
					answer(text, "OK");
				}
				else if (at == "ATO")
				{
					dataMode = call != null;
					answer(text, dataMode ? "CONNECT 9600" : "NO CARRIER");
				}
				else if (at == "ATA")
				{
					answer(text, ringing && connect() ? "CONNECT 9600" : "NO CARRIER");
				}
				else
				{
					answer(text, "ERROR");
				}
			}

			/// <summary>A call comes in while the port is idle in command mode, once ATS0 has been set.</summary>
			private void ring()
			{
				DateTime now = DateTime.Now;
				if (modem.device == null || modem.called || !answerModeSet || dataMode || call != null
					|| (now - lastInput).TotalSeconds < 2 || (now - lastRing).TotalSeconds < 1)
				{
					return;
				}
				if (!ringing)
				{
					Program.Log(PEER, "a call from the device at " + modem.device + ": RING");
				}
				ringing = true;
				lastRing = now;
				write(Encoding.ASCII.GetBytes("\r\nRING\r\n"));
			}

			private bool connect()
			{
				ringing = false;
				int colon = modem.device.LastIndexOf(':');
				var client = new TcpClient();
				try
				{
					if (!client.ConnectAsync(modem.device.Substring(0, colon), int.Parse(modem.device.Substring(colon + 1))).Wait(3000))
					{
						throw new TimeoutException();
					}
				}
				catch (Exception)
				{
					client.Dispose();
					Program.Log(PEER, "the device at " + modem.device + " does not answer");
					return false;
				}
				modem.called = true;
				call = client;
				dataMode = true;
				Program.Log(PEER, "call answered: relaying between the line and the device at " + modem.device);
				new Thread(() => relay(client)) { IsBackground = true, Name = PEER + " call" }.Start();
				return true;
			}

			/// <summary>Device to line, while the call is up and in data mode.</summary>
			private void relay(TcpClient client)
			{
				var buffer = new byte[4096];
				try
				{
					int n;
					while ((n = client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
					{
						if (dataMode)
						{
							write(buffer[..n]);
						}
					}
				}
				catch (Exception)
				{
				}
				if (call == client)
				{
					lostCarrier();
				}
			}

			private void lostCarrier()
			{
				hangup();
				Program.Log(PEER, "the device closed the call: NO CARRIER");
				write(Encoding.ASCII.GetBytes("\r\nNO CARRIER\r\n"));
			}

			private void hangup()
			{
				TcpClient closing = call;
				call = null;
				dataMode = false;
				if (closing != null)
				{
					closing.Dispose();
					Program.Log(PEER, "call hung up");
				}
			}

			private void answer(string taken, params string[] results)
			{
				Program.Log(PEER, "takes \"" + taken + "\", answers " + string.Join(" ", results));
				var text = new StringBuilder();
				foreach (string result in results)
				{
					text.Append("\r\n").Append(result).Append("\r\n");
				}
				write(Encoding.ASCII.GetBytes(text.ToString()));
			}

			private void write(byte[] data)
			{
				lock (this)
				{
					try
					{
						stream.Write(data);
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
