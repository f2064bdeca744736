namespace GalviNia.io.com
{
	/// <summary>
	/// Parameters of a serial port. A port named "host:port" is a serial port reached over
	/// Ethernet: the name is split into Hostname and Port and ComEthernet is set.
	/// </summary>
	public class ComPortParameter
	{
		private string hostname;
		private int port = -1;

		public virtual int BitRate { get; set; }

		public virtual string Hostname
		{
			get { return hostname; }
			set
			{
				hostname = value;
				int separator = value == null ? -1 : value.LastIndexOf(':');
				int number;
				if (separator > 0 && int.TryParse(value.Substring(separator + 1), out number))
				{
					hostname = value.Substring(0, separator);
					port = number;
				}
			}
		}

		public virtual int Port
		{
			get { return port; }
			set { port = value; }
		}

		public virtual bool ComEthernet
		{
			get { return hostname != null && port > 0; }
		}
	}
}
