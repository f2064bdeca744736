using GalviNia.message.id;

namespace GalviNia.core
{
	/// <summary>
	/// States of a request the core processes for a device (inbox, attempts): nothing to do, in
	/// progress, done, failed.
	/// </summary>
	public static class ActivityProcess
	{
		public const int NOT_AVAILABLE = IActivityStatus.ACTIVITY_STATUS_SCHEDULED;

		public const int IN_PROCESS = IActivityStatus.ACTIVITY_STATUS_ON_PROGRESS;

		public const int SUCCESS = IActivityStatus.ACTIVITY_STATUS_SUCCESS;

		public const int ERROR_GENERIC = IActivityStatus.ACTIVITY_STATUS_FAILURE;
	}
}
