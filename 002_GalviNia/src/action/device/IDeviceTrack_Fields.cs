using GalviNia.message.common;

namespace GalviNia.action.device
{
	/// <summary>
	/// Track numbers of the device track pages, as the TrackHeader track ids.
	/// </summary>
	public static class IDeviceTrack_Fields
	{
		public const int TRACK_3 = TrackHeader.TRACK_RESAMPLE;

		public const int TRACK_4 = TrackHeader.TRACK_REPORT;

		public const int TRACK_7 = TrackHeader.TRACK_RESAMPLED_INTENSIVE;
	}
}
