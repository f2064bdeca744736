/*
 * Contact scope codes in two ranges: 0 to 7 for lifecycle and power events, and 100 upward for
 * ranges, reports and a temperature case.
 */
namespace GalviNia.message.id
{
	public static class IContactScope
	{
		public const int CONTACT_SCOPE_LIFECYCLE = 0;

		public const int CONTACT_SCOPE_RESTART = 1;

		public const int CONTACT_SCOPE_MISSING_220V = 2;

		public const int CONTACT_SCOPE_RESTORE_220V = 3;

		public const int CONTACT_SCOPE_TEMPORARY_MISSING_220V = 4;

		public const int CONTACT_SCOPE_POWER_220V_FAILURE = 5;

		public const int CONTACT_SCOPE_BATTERY_FAILURE = 6;

		public const int CONTACT_SCOPE_USER_REQUEST = 7;

		public const int CONTACT_SCOPE_RANGES = 100;

		public const int CONTACT_SCOPE_MEASURE_REPORT = 101;

		public const int CONTACT_SCOPE_STATUS_REPORT = 102;

		public const int CONTACT_SCOPE_IBK_HIGH_TEMP = 110;
	}
}
