using GalviNia.message.bin;

namespace GalviNia.message
{
	/// <summary>
	/// Message-level constants shared by the core actions: the header version sent with each
	/// binary request, the operations that update a track measure or a sampler configuration, and
	/// the calendar key that asks for every measure and page type.
	/// </summary>
	public static class IMessage
	{
		public const int VERSION = IMessageType.MESSAGE_SENDING;

		public const int BIN_MEASURE_TRACK_UPDATE = BinMessage.TRACK_MEASURE;

		public const int BIN_SAMPLER_CONFIGURATION_UPDATE = BinMessage.SAMPLER_CONFIGURATION;

		public const int MEASURE_ADMINISTRATOR = 0;

		public const int MEASURE_PAGETYPE_COMPLETE = 0;
	}
}
