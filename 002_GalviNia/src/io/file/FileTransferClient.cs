/*
 * Command-line entry point that either receives or sends one file over TCP, depending on settings
 * read from a properties file. In server mode it accepts connections on the configured port and
 * hands each socket to a FileTransferBridge to take a file. In client mode it connects to the
 * configured host, applies optional packet and block sizes, and puts the configured file. Errors
 * in either path are logged and end Main.
 */
using System;
using TorneLor;
using TorneLor.io;
using TorneLor.propertie;
using TorneLor.utility;
using GalviNia.logger;
using GalviNia.io;
using GalviNia.io.ethernet;
using Sockets.Plugin;

namespace GalviNia.io.file
{
	public class FileTransferClient
	{
		public static void Main(string[] args)
		{
			string propertiesPath = "FileTransferClient.properties";
			// The first argument, when present, replaces the default properties path.
			if (args != null && args.Length > 0)
			{
				propertiesPath = args[0];
			}
			FileProperties properties = new FileProperties(propertiesPath, false);
			properties.execute();
			bool serverMode = properties.getBooleanKey("FileTransferClient.ServerMode", false);
			bool disableConsoleLog = properties.getBooleanKey("FileTransferClient.DisableConsoleLog", false);
			if (serverMode)
			{
				Logger log = new Logger(0x40000, "FileTransferServer");
				if (disableConsoleLog)
				{
					log.Console = false;
				}
				EthernetIO eth = new EthernetIO(log);
				try
				{
					bool dumpHere = false;
					// dumpHere is never set inside the loop, so only an exception thrown by accept
					// or by the transfer leaves it.
					while (!dumpHere)
					{
						TcpSocketClient socket = (TcpSocketClient)eth.accept(properties.getIntegerKey("FileTransferClient.Port", 4001), 1000, null);
						// When the accept call yields no connection it returns null, and the loop
						// waits and tries again.
						if (socket == null)
						{
							MonitorUtility.sleeping(10123L);
							continue;
						}
						AFile file = (new FileTransferBridge(new EthernetBridge(log, socket), log)).takeFile();
						log.debug(file != null, "RECEIVE FILE \"{0}\"", file);
						continue;
					}
				}
				catch (Exception ex)
				{
					log.exception(ex);
				}
			}
			else
			{
				Logger log = new Logger(0x40000, "FileTransferClient");
				if (disableConsoleLog)
				{
					log.Console = false;
				}
				EthernetIO eth = new EthernetIO(log);
				try
				{
					string hostname = properties.getStringKey("FileTransferClient.Hostname", "127.0.0.1");
					int port = properties.getIntegerKey("FileTransferClient.Port", 4001);
					if (eth.connect(hostname, port, 10000))
					{
						FileTransferBridge client = new FileTransferBridge(new EthernetBridge(eth), log);
						int? packetSizeParam = properties.getIntegerKey("FileTransferClient.PacketSize", -1);
						int? blockSizeParam = properties.getIntegerKey("FileTransferClient.BlockSize", -1);
						// -1 is the value read when the key is absent, so the bridge keeps its own
						// size unless one is configured.
						if (packetSizeParam != -1)
						{
							client.PacketSize = packetSizeParam.Value;
						}
						if (blockSizeParam != -1)
						{
							client.BlockSize = blockSizeParam.Value;
						}
						string filePath = properties.getFilePathKey("FileTransferClient.FilePath", null);
						int? transferMode = properties.getIntegerKey("FileTransferClient.TransferMode", 1);
						bool successTransfer = client.putFile(new AFile(filePath), transferMode, new IFileTransferListenerAnonymousInnerClassHelper());
						log.debug(successTransfer, "SEND FILE \"{0}\"", filePath);
					}
				}
				catch (Exception ex)
				{
					log.exception(ex);
				}
			}
		}

		/// <summary>
		/// Listener whose callbacks all do nothing.
		/// </summary>
		private class IFileTransferListenerAnonymousInnerClassHelper : IFileTransferListener
		{
			public virtual void onFileTransferInit()
			{
			}

			public virtual void onFileTransferProgress(int complete, int total, long remainingSeconds, long bytesPerSeconds)
			{
			}

			public virtual void onFileTransferComplete(bool success)
			{
			}
		}
	}
}
