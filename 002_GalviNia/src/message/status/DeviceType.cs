using GalviNia.encode;

namespace GalviNia.message.status
{
	/// <summary>
	/// Device types of the status report blocks, as IDeviceType codes.
	/// </summary>
	public static class DeviceType
	{
		public const int SHORT = IDeviceType.INT_TYPE;

		public const int DATETIME_AT = IDeviceType.DATETIME_TYPE;

		public const long SLOT64 = IDeviceType.ULONGLONG_TYPE;
	}
}
