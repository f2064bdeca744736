using GalviNia.message.id;

namespace GalviNia.message.data
{
	/// <summary>
	/// Activity states sent by the app; a closed activity is reported with the success status.
	/// </summary>
	public static class ActivityStatus
	{
		public const int ACTIVITY_CLOSED = IActivityStatus.ACTIVITY_STATUS_SUCCESS;
	}
}
