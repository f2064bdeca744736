using System;
using System.Globalization;

namespace TorneLor.utility
{
	/// <summary>
	/// Date helpers. This part adds the calendar arithmetic, the year-first ("reverse") formats,
	/// the duration formats and the field getters; the day-first formats live in
	/// utils/DateUtils.cs.
	/// </summary>
	public static partial class DateUtility
	{
		/// <summary>
		/// Field selector for addDate and addTime, named after java.util.Calendar. DATE, DAY,
		/// DAY_OF_WEEK and DAY_OF_YEAR all add days; HOUR and HOUR_OF_DAY add hours; SECOND and
		/// SECONDS add seconds.
		/// </summary>
		public enum CALENDAR
		{
			DATE,
			DAY,
			DAY_OF_WEEK,
			DAY_OF_YEAR,
			HOUR,
			HOUR_OF_DAY,
			MINUTE,
			SECOND,
			SECONDS,
			MILLISECOND
		}

		/// <summary>
		/// Adds amount units of field to date; a negative amount goes back. For example
		/// addDate(05/03/2024 23:30, CALENDAR.MINUTE, 45) gives 06/03/2024 00:15.
		/// </summary>
		public static DateTime addDate(this DateTime date, CALENDAR field, int amount)
		{
			switch (field)
			{
				case CALENDAR.DATE:
				case CALENDAR.DAY:
				case CALENDAR.DAY_OF_WEEK:
				case CALENDAR.DAY_OF_YEAR:
					return date.AddDays(amount);
				case CALENDAR.HOUR:
				case CALENDAR.HOUR_OF_DAY:
					return date.AddHours(amount);
				case CALENDAR.MINUTE:
					return date.AddMinutes(amount);
				case CALENDAR.SECOND:
				case CALENDAR.SECONDS:
					return date.AddSeconds(amount);
				case CALENDAR.MILLISECOND:
					return date.AddMilliseconds(amount);
				default:
					throw new ArgumentException("UNKNOWN CALENDAR FIELD " + field);
			}
		}

		/// <summary>
		/// Same as addDate.
		/// </summary>
		public static DateTime addTime(DateTime date, CALENDAR field, int amount)
		{
			return addDate(date, field, amount);
		}

		/// <summary>
		/// Calendar days from "from" to "to", ignoring the time of day: 0 on the same day, positive
		/// when "to" is on a later day.
		/// </summary>
		public static int dayDiff(DateTime from, DateTime to)
		{
			return (int) (to.Date - from.Date).TotalDays;
		}

		/// <summary>
		/// Whole seconds from "from" to "to", negative when "to" is earlier.
		/// </summary>
		public static long secondDiff(DateTime from, DateTime to)
		{
			return (to.Ticks - from.Ticks) / TimeSpan.TicksPerSecond;
		}

		/// <summary>
		/// Year-first pattern "yyyyMMddHHmmss", for example "20240305140709"; null gives null.
		/// </summary>
		public static string formatReverseDateTime(DateTime? value)
		{
			return value == null ? null : value.Value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Year-first pattern with milliseconds "yyyyMMddHHmmssfff", for example
		/// "20240305140709123"; null gives null.
		/// </summary>
		public static string formatReverseDateTimeMilliseconds(DateTime? value)
		{
			return value == null ? null : value.Value.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Two-digit-year pattern "yyMMddHHmmss", the one of page file names, for example
		/// "240305140709"; null gives null.
		/// </summary>
		public static string formatReverseShortDateTime(DateTime? value)
		{
			return value == null ? null : value.Value.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads the "yyMMddHHmmss" text written by formatReverseShortDateTime; malformed text
		/// throws FormatException.
		/// </summary>
		public static DateTime parseReverseShortDateTime(string text)
		{
			return DateTime.ParseExact(text, "yyMMddHHmmss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A duration in milliseconds as "HH:mm:ss.fff", hours not wrapped at 24, for example
		/// 3723004 gives "01:02:03.004".
		/// </summary>
		public static string formatMilliseconds(long milliseconds)
		{
			string sign = milliseconds < 0 ? "-" : "";
			long value = Math.Abs(milliseconds);
			return string.Format(CultureInfo.InvariantCulture, "{0}{1:00}:{2:00}:{3:00}.{4:000}", sign,
					value / 3600000, value / 60000 % 60, value / 1000 % 60, value % 1000);
		}

		/// <summary>
		/// A duration in seconds as "HH:mm:ss", hours not wrapped at 24, for example 3723 gives
		/// "01:02:03".
		/// </summary>
		public static string formatSeconds(long seconds)
		{
			string sign = seconds < 0 ? "-" : "";
			long value = Math.Abs(seconds);
			return string.Format(CultureInfo.InvariantCulture, "{0}{1:00}:{2:00}:{3:00}", sign,
					value / 3600, value / 60 % 60, value % 60);
		}

		/// <summary>
		/// Minutes after midnight as "HH:mm", for example 75 gives "01:15".
		/// </summary>
		public static string formatMinutes(int minutes)
		{
			string sign = minutes < 0 ? "-" : "";
			int value = Math.Abs(minutes);
			return string.Format(CultureInfo.InvariantCulture, "{0}{1:00}:{2:00}", sign, value / 60, value % 60);
		}

		public static int getYear(DateTime date)
		{
			return date.Year;
		}

		/// <summary>
		/// Month 1-12 (not java's 0-11).
		/// </summary>
		public static int getMonth(DateTime date)
		{
			return date.Month;
		}

		/// <summary>
		/// Day of the month, 1-31.
		/// </summary>
		public static int getDay(DateTime date)
		{
			return date.Day;
		}

		public static int? getHour(DateTime? date)
		{
			return date == null ? (int?) null : date.Value.Hour;
		}

		public static int? getMinute(DateTime? date)
		{
			return date == null ? (int?) null : date.Value.Minute;
		}

		public static int? getSecond(DateTime? date)
		{
			return date == null ? (int?) null : date.Value.Second;
		}

		public static int getMilliSecond(DateTime date)
		{
			return getMilliseconds(date);
		}

		/// <summary>
		/// Milliseconds since midnight of date, for example 01:00:00.500 gives 3600500.
		/// </summary>
		public static long getTimeMillisec(DateTime date)
		{
			return date.TimeOfDay.Ticks / TimeSpan.TicksPerMillisecond;
		}

		/// <summary>
		/// Offset of the local time zone from UTC at date, in seconds (daylight saving included),
		/// for example 3600 for Rome in winter and 7200 in summer.
		/// </summary>
		public static int getLocalTimeOffsetSeconds(DateTime date)
		{
			return (int) TimeZoneInfo.Local.GetUtcOffset(date).TotalSeconds;
		}

		public static DateTime getNow()
		{
			return DateTime.Now;
		}

		/// <summary>
		/// The day of date at midnight, keeping its Kind.
		/// </summary>
		public static DateTime toDate(this DateTime date)
		{
			return date.Date;
		}

		/// <summary>
		/// Midnight of the given day; month is 1-12.
		/// </summary>
		public static DateTime toDate(int year, int month, int day)
		{
			return new DateTime(year, month, day);
		}

		/// <summary>
		/// The time of day of date placed on 01/01/1970 (as a java time-only Date), keeping its
		/// Kind.
		/// </summary>
		public static DateTime toTime(DateTime date)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, date.Kind).Add(date.TimeOfDay);
		}

		/// <summary>
		/// The given time of day on 01/01/1970, as toTime(DateTime) gives.
		/// </summary>
		public static DateTime toTime(int hour, int minute, int second)
		{
			return new DateTime(1970, 1, 1, hour, minute, second);
		}

		/// <summary>
		/// month is 1-12; out-of-range fields throw ArgumentOutOfRangeException.
		/// </summary>
		public static DateTime toDateTime(int year, int month, int day, int hour, int minute, int second)
		{
			return new DateTime(year, month, day, hour, minute, second);
		}
	}
}
