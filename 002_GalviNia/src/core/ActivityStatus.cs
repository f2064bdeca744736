using GalviNia.message.id;

namespace GalviNia.core
{
	/// <summary>
	/// Outcomes the core writes into activities and attempts, in the codes of IActivityStatus.
	/// </summary>
	public static class ActivityStatus
	{
		public const int CONNECTED = IActivityStatus.ACTIVITY_STATUS_ON_PROGRESS;

		public const int SUCCESS = IActivityStatus.ACTIVITY_STATUS_SUCCESS;

		public const int FINISH = IActivityStatus.ACTIVITY_STATUS_SUCCESS;

		public const int ERROR_GENERIC = IActivityStatus.ACTIVITY_STATUS_FAILURE;

		public const int ERROR_OPERATION = IActivityStatus.ACTIVITY_STATUS_FAILURE;

		public const int ERROR_COMMUNICATION_GENERIC = IActivityStatus.ACTIVITY_STATUS_TIMEOUT;
	}
}
