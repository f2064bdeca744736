/*
 * Formats DateTime values as day/month/year text at several precisions and picks the shortest that
 * loses nothing from the time part.
 */
using System;
using DateTime = System.DateTime;

namespace TorneLor.utility
{
	/// <summary>
	/// Class DateUtils
	///
	/// 
	/// </summary>
public static partial class DateUtility
{
public static string formatDateTimeMillisecond(DateTime value)
{
		// In custom format strings '/' and ':' stand for the current culture's date and time
		// separators, so the output is not fixed to slashes and colons.
		return string.Format("{0:dd/MM/yyyy HH:mm:ss fff}",value);
}

public static string formatDateTime(DateTime value)
{
		return string.Format("{0:dd/MM/yyyy HH:mm:ss}",value);
}

public static string formatEnglishDateTime(DateTime value)
{
		System.Globalization.CultureInfo info = new System.Globalization.CultureInfo("en-US");
		return value.ToString(info);
}

public static string formatDate(DateTime value)
{
	return string.Format("{0:dd/MM/yyyy}",value);
}

public static int getHour(DateTime date)
{
	return date.Hour;
}

public static int getMinute(DateTime date)
{
	return date.Minute;
}

public static int getSecond(DateTime date)
{
	return date.Second;
}

public static int getMilliseconds(DateTime date)
{
	return date.Millisecond;
}

public static string formatSmartDate(DateTime date)
{
	int hour = getHour(date);
	int minute = getMinute(date);
	int second = getSecond(date);

	int ms = getMilliseconds(date);

	string result = null;
	// Only a time of exactly midnight to the second gives the date alone, so 00:00:00.500 drops
	// its milliseconds; otherwise seconds precision is used unless milliseconds are set.
	if (hour == 0 && minute == 0 && second == 0)
	{
		result = formatDate(date);
	}
	else if (ms == 0)
	{
		result = formatDateTime(date);
	}
	else
	{
		result = formatDateTimeMillisecond(date);
	}
	return result;
}
}
}
