/*
 * Measure type codes 1 to 4.
 */
namespace GalviNia.message.id
{
	public static class IMeasureType
	{
		public const int MEASURE_TYPE_REPORT = 1;

		public const int MEASURE_TYPE_LONG = 2;

		public const int MEASURE_TYPE_FIX = 3;

		public const int MEASURE_TYPE_IOFF = 4;

		/// <summary>
		/// Alias of the long type, so both names compare equal at 2.
		/// </summary>
		public const int INTEGRATION = MEASURE_TYPE_LONG;
	}
}
