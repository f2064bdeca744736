using System;
using TorneLor.utility;

namespace TorneLor.util
{
	/// <summary>
	/// Chart date helpers; the calendar work is DateUtility's.
	/// </summary>
	public static class DateUtil
	{
		private static readonly DateTime EPOCH = new DateTime(1970, 1, 1);

		/// <summary>
		/// Milliseconds from 01/01/1970 00:00 to value, reading value's clock time as it is (no
		/// time-zone shift), so 02/01/1970 00:00:01 gives 86401000.
		/// </summary>
		public static long getTimeFrom1970(DateTime value)
		{
			return (value.Ticks - EPOCH.Ticks) / TimeSpan.TicksPerMillisecond;
		}

		/// <summary>
		/// The day of value at the given time of day, milliseconds dropped, keeping value's Kind.
		/// </summary>
		public static DateTime setTime(DateTime value, int hour, int minute, int second)
		{
			return DateUtility.toDate(value).Add(new TimeSpan(hour, minute, second));
		}

		/// <summary>
		/// Same as DateUtility.toDateTime.
		/// </summary>
		public static DateTime toDateTime(int year, int month, int day, int hour, int minute, int second)
		{
			return DateUtility.toDateTime(year, month, day, hour, minute, second);
		}
	}
}
