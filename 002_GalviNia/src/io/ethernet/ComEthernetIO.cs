/*
 * Adapts an Ethernet connection to the serial-port interfaces. Opening connects to the host and
 * port held in the ComPortParameter, the bitrate members report no bitrate support, and Portname
 * shows the endpoint.
 */
using TorneLor.utility;
using GalviNia.io.com;
using GalviNia.logger;

namespace GalviNia.io.ethernet
{
	public class ComEthernetIO : EthernetIO, IComPortIO, IDeviceCommunication
	{
		private const int CONNECT_TIMEOUT = 3000;
		private readonly ComPortParameter parameter;

		public ComEthernetIO(Logger logger, ComPortParameter parameter) : base(logger)
		{
			this.parameter = parameter;
		}

		public bool open()
		{
			string hostname = parameter.Hostname;
			int port = parameter.Port;
			return connect(hostname, port, CONNECT_TIMEOUT);
		}

		public bool hasComBitrate()
		{
			return false;
		}

		public int ComBitrate
		{
			get
			{
				return -1;
			}
		}

		public bool setComBitrate(int bitrate)
		{
			return false;
		}

		public string Portname
		{
			get
			{
				// A host "plc" with port 4001 gives "plc:4001".
				AStringBuilder builder = new AStringBuilder();
				builder.Append(parameter.Hostname);
				builder.Append(":").Append(parameter.Port);
				return builder.ToString();
			}
		}
	}
}
