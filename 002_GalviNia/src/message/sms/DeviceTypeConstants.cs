using GalviNia.encode;

namespace GalviNia.message.sms
{
	/// <summary>
	/// Device types of the SMS fields, as IDeviceType codes: the same widths the binary messages
	/// use for the checksum (32 bits), the 64-bit masks, the 8-sampler masks and the dates.
	/// </summary>
	public static class DeviceTypeConstants
	{
		public const int BYTE = IDeviceType.BYTE_TYPE;

		public const int BINARY32 = IDeviceType.LONG_TYPE;

		public const int BINARY64 = IDeviceType.ULONGLONG_TYPE;

		public const int DATE = IDeviceType.DATETIME_TYPE;

		public const int SAMPLERMASK = IDeviceType.INT8_TYPE;

		public const int MEASURETYPE = IDeviceType.UINT_TYPE;

		public const int MEASURESCHEDULE = IDeviceType.RECURRENTTIME_TYPE;
	}
}
