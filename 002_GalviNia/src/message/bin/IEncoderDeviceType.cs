using GalviNia.encode;

namespace GalviNia.message.bin
{
	/// <summary>
	/// Encoder device types named by sign and width; each is the matching IDeviceType code.
	/// </summary>
	public static class IEncoderDeviceType
	{
		public const int SIGNEDINT8 = IDeviceType.INT8_TYPE;

		public const int UNSIGNEDINT8 = IDeviceType.UINT8_TYPE;

		public const int SIGNEDINT16 = IDeviceType.INT_TYPE;

		public const int UNSIGNEDINT16 = IDeviceType.UINT_TYPE;

		public const int SIGNEDINT32 = IDeviceType.LONG_TYPE;

		public const int UNSIGNEDINT32 = IDeviceType.ULONG_TYPE;

		public const int UNSIGNEDINT64 = IDeviceType.ULONGLONG_TYPE;

		public const int DATETIME = IDeviceType.DATETIME_TYPE;
	}
}
