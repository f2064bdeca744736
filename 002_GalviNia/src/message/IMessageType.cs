/*
 * Message state flags as distinct single bits, from 1 to 64, combinable in one mask.
 */
namespace GalviNia.message
{
	public static class IMessageType
	{
		public const int MESSAGE_SENDING = 1 << 0;

		public const int MESSAGE_STREAMING = 1 << 1;

		public const int MESSAGE_CLOSING = 1 << 2;

		public const int MESSAGE_SUCCESS = 1 << 3;

		public const int MESSAGE_FAILURE = 1 << 4;

		public const int MESSAGE_TIMEOUT = 1 << 5;

		public const int MESSAGE_EXCEPTION = 1 << 6;
	}
}
