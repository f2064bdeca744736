/*
 * Measure report fields as single bits from 1 up to 4096, so a report selection is an OR of these;
 * for example, value, min and max give 1 | 2 | 64 = 67.
 */
namespace GalviNia.message.id
{
	public static class IMeasureReport
	{
		public const int MEASURE_VALUE = 1 << 0;

		public const int MEASURE_MIN = 1 << 1;

		public const int MEASURE_MIN_TIME = 1 << 2;

		public const int MEASURE_MEAN = 1 << 3;

		public const int MEASURE_MEDIAN = 1 << 4;

		public const int MEASURE_MODE = 1 << 5;

		public const int MEASURE_MAX = 1 << 6;

		public const int MEASURE_MAX_TIME = 1 << 7;

		public const int MEASURE_SQM = 1 << 8;

		public const int MEASURE_DEVICE_UP_RANGE_LENGTH = 1 << 9;

		public const int MEASURE_DEVICE_DOWN_RANGE_LENGTH = 1 << 10;

		public const int MEASURE_AUTHORITY_UP_RANGE_LENGTH = 1 << 11;

		public const int MEASURE_AUTHORITY_DOWM_RANGE_LENGTH = 1 << 12;
	}
}
