// Stand-in for the Sockets.Plugin package (rda.SocketsForPCL, not served): a working replacement
// over System.Net.Sockets with only the members this project calls. A client's streams read and
// write the connected socket; a read that outlasts ReadTimeout throws TimeoutException (0 or less
// waits without limit), and once the peer has closed the connection, or the client is
// disconnected, ReadStream and WriteStream are null; disposing a client whose connect is pending
// ends the connect. A listener accepts on every interface and
// takes a connection out of the backlog only while ConnectionReceived has a handler.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Sockets.Plugin.Abstractions;

namespace Sockets.Plugin.Abstractions
{
	public interface ITcpSocketClient : IDisposable
	{
		Stream ReadStream { get; }
		Stream WriteStream { get; }
		string RemoteAddress { get; }
		int RemotePort { get; }
		Task ConnectAsync(string address, int port);
		Task DisconnectAsync();
	}

	public interface ITcpSocketListener : IDisposable
	{
		int LocalPort { get; }
		event EventHandler<TcpSocketListenerConnectEventArgs> ConnectionReceived;
		Task StartListeningAsync(int port);
		Task StopListeningAsync();
	}

	public class TcpSocketListenerConnectEventArgs : EventArgs
	{
		public TcpSocketListenerConnectEventArgs(ITcpSocketClient socketClient)
		{
			SocketClient = socketClient;
		}

		public ITcpSocketClient SocketClient { get; }
	}
}

namespace Sockets.Plugin
{
	public class TcpSocketClient : ITcpSocketClient
	{
		private readonly object sync = new object();
		private TcpClient client;
		private SocketStream stream;
		private bool connected;
		private string remoteAddress;
		private int remotePort;

		public TcpSocketClient()
		{
		}

		public TcpSocketClient(TcpClient accepted)
		{
			attach(accepted);
		}

		public Stream ReadStream
		{
			get { lock (sync) { return connected ? stream : null; } }
		}

		public Stream WriteStream
		{
			get { lock (sync) { return connected ? stream : null; } }
		}

		public string RemoteAddress
		{
			get { return remoteAddress; }
		}

		public int RemotePort
		{
			get { return remotePort; }
		}

		public async Task ConnectAsync(string address, int port)
		{
			TcpClient tcp = new TcpClient();
			lock (sync)
			{
				client = tcp;
			}
			try
			{
				await tcp.ConnectAsync(address, port).ConfigureAwait(false);
				lock (sync)
				{
					if (client != tcp)
					{
						throw new ObjectDisposedException(nameof(TcpSocketClient));
					}
				}
			}
			catch
			{
				tcp.Dispose();
				throw;
			}
			attach(tcp);
		}

		public Task DisconnectAsync()
		{
			shutdown();
			return Task.CompletedTask;
		}

		public void Dispose()
		{
			shutdown();
		}

		public override string ToString()
		{
			return remoteAddress == null ? "TcpSocketClient(NOT CONNECTED)" : remoteAddress + ":" + remotePort;
		}

		private void attach(TcpClient tcp)
		{
			tcp.NoDelay = true;
			IPEndPoint remote = (IPEndPoint)tcp.Client.RemoteEndPoint;
			IPAddress ip = remote.Address.IsIPv4MappedToIPv6 ? remote.Address.MapToIPv4() : remote.Address;
			lock (sync)
			{
				client = tcp;
				remoteAddress = ip.ToString();
				remotePort = remote.Port;
				stream = new SocketStream(this, tcp.Client);
				connected = true;
			}
		}

		internal void peerClosed()
		{
			lock (sync)
			{
				connected = false;
			}
		}

		private void shutdown()
		{
			TcpClient tcp;
			lock (sync)
			{
				connected = false;
				tcp = client;
				client = null;
			}
			if (tcp == null)
			{
				return;
			}
			try
			{
				tcp.Client.Shutdown(SocketShutdown.Both);
			}
			catch (Exception)
			{
			}
			tcp.Dispose();
		}

		/// <summary>
		/// Buffered reads with a poll-based timeout, unbuffered writes.
		/// </summary>
		private sealed class SocketStream : Stream
		{
			private readonly TcpSocketClient owner;
			private readonly Socket socket;
			private readonly byte[] buffer = new byte[8192];
			private int position;
			private int length;
			private bool endOfStream;
			private int readTimeout = Timeout.Infinite;
			private int writeTimeout = Timeout.Infinite;

			internal SocketStream(TcpSocketClient owner, Socket socket)
			{
				this.owner = owner;
				this.socket = socket;
			}

			public override bool CanRead => true;
			public override bool CanSeek => false;
			public override bool CanWrite => true;
			public override bool CanTimeout => true;
			public override long Length => throw new NotSupportedException();
			public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

			public override int ReadTimeout
			{
				get { return readTimeout; }
				set { readTimeout = value > 0 ? value : Timeout.Infinite; }
			}

			public override int WriteTimeout
			{
				get { return writeTimeout; }
				set
				{
					writeTimeout = value > 0 ? value : Timeout.Infinite;
					try
					{
						socket.SendTimeout = value > 0 ? value : 0;
					}
					catch (ObjectDisposedException)
					{
					}
				}
			}

			public override int ReadByte()
			{
				if (position == length && !fill())
				{
					return -1;
				}
				return buffer[position++];
			}

			public override int Read(byte[] target, int offset, int count)
			{
				if (count == 0)
				{
					return 0;
				}
				if (position == length && !fill())
				{
					return 0;
				}
				int n = Math.Min(count, length - position);
				Array.Copy(buffer, position, target, offset, n);
				position += n;
				return n;
			}

			public override void Write(byte[] source, int offset, int count)
			{
				try
				{
					while (count > 0)
					{
						int sent = socket.Send(source, offset, count, SocketFlags.None);
						offset += sent;
						count -= sent;
					}
				}
				catch (SocketException x)
				{
					owner.peerClosed();
					throw new IOException(x.Message, x);
				}
				catch (ObjectDisposedException x)
				{
					throw new IOException("SOCKET CLOSED", x);
				}
			}

			public override void WriteByte(byte value)
			{
				Write(new byte[] { value }, 0, 1);
			}

			public override void Flush()
			{
			}

			public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

			public override void SetLength(long value) => throw new NotSupportedException();

			/// <summary>
			/// Refills the buffer; false at end of stream, TimeoutException when nothing arrives
			/// within ReadTimeout.
			/// </summary>
			private bool fill()
			{
				if (endOfStream)
				{
					return false;
				}
				try
				{
					if (readTimeout != Timeout.Infinite)
					{
						int micros = readTimeout >= int.MaxValue / 1000 ? -1 : readTimeout * 1000;
						if (!socket.Poll(micros, SelectMode.SelectRead))
						{
							throw new TimeoutException(string.Format("NO DATA RECEIVED WITHIN {0} MILLISECONDS", readTimeout));
						}
					}
					length = socket.Receive(buffer, 0, buffer.Length, SocketFlags.None);
					position = 0;
				}
				catch (SocketException x)
				{
					owner.peerClosed();
					throw new IOException(x.Message, x);
				}
				catch (ObjectDisposedException)
				{
					length = 0;
					position = 0;
				}
				if (length == 0)
				{
					endOfStream = true;
					owner.peerClosed();
					return false;
				}
				return true;
			}
		}
	}

	public class TcpSocketListener : ITcpSocketListener
	{
		private readonly object sync = new object();
		private readonly ManualResetEventSlim hasHandler = new ManualResetEventSlim(false);
		private EventHandler<TcpSocketListenerConnectEventArgs> connectionReceived;
		private TcpListener listener;
		private CancellationTokenSource stop;

		public int LocalPort { get; private set; }

		public event EventHandler<TcpSocketListenerConnectEventArgs> ConnectionReceived
		{
			add
			{
				lock (sync)
				{
					connectionReceived += value;
					hasHandler.Set();
				}
			}
			remove
			{
				lock (sync)
				{
					connectionReceived -= value;
					if (connectionReceived == null)
					{
						hasHandler.Reset();
					}
				}
			}
		}

		public Task StartListeningAsync(int port)
		{
			TcpListener tcp = new TcpListener(IPAddress.Any, port);
			tcp.Start();
			CancellationTokenSource cancel = new CancellationTokenSource();
			lock (sync)
			{
				listener = tcp;
				stop = cancel;
				LocalPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
			}
			Task.Factory.StartNew(() => acceptLoop(tcp, cancel.Token), TaskCreationOptions.LongRunning);
			return Task.CompletedTask;
		}

		public Task StopListeningAsync()
		{
			TcpListener tcp;
			CancellationTokenSource cancel;
			lock (sync)
			{
				tcp = listener;
				cancel = stop;
				listener = null;
				stop = null;
			}
			if (cancel != null)
			{
				cancel.Cancel();
			}
			if (tcp != null)
			{
				tcp.Stop();
			}
			return Task.CompletedTask;
		}

		public void Dispose()
		{
			StopListeningAsync();
		}

		public override string ToString()
		{
			return "0.0.0.0:" + LocalPort;
		}

		private void acceptLoop(TcpListener tcp, CancellationToken cancel)
		{
			while (!cancel.IsCancellationRequested)
			{
				TcpSocketClient client = null;
				try
				{
					hasHandler.Wait(cancel);
					TcpClient accepted = tcp.AcceptTcpClientAsync().GetAwaiter().GetResult();
					client = new TcpSocketClient(accepted);
					EventHandler<TcpSocketListenerConnectEventArgs> handler = null;
					while (handler == null)
					{
						hasHandler.Wait(cancel);
						lock (sync)
						{
							handler = connectionReceived;
						}
					}
					handler(this, new TcpSocketListenerConnectEventArgs(client));
				}
				catch (OperationCanceledException)
				{
					client?.Dispose();
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				catch (SocketException)
				{
					if (cancel.IsCancellationRequested)
					{
						return;
					}
				}
			}
		}
	}
}
