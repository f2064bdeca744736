using GalviNia.message.bin;

namespace GalviNia.device
{
	/// <summary>
	/// A message exchanged with a device, as given to an IDeviceMessageListener: the bin header
	/// that was sent or received.
	/// </summary>
	public class DeviceMessage
	{
		private readonly BinHeader header;

		public DeviceMessage(BinHeader header)
		{
			this.header = header;
		}

		public virtual BinHeader Header
		{
			get { return header; }
		}
	}
}
