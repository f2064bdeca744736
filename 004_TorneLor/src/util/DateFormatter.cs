using System;
using System.Globalization;
using TorneLor.utility;

namespace TorneLor.util
{
	/// <summary>
	/// Date texts for logs, reports and file names. The "Locale" texts are day-first; the "Log"
	/// ones use only "-" and "_" so they fit in file names.
	/// </summary>
	public static class DateFormatter
	{
		/// <summary>
		/// Culture-free year-first stamp "yyyy-MM-dd HH:mm:ss", for example "2024-03-05 14:07:09".
		/// </summary>
		public static string toDateTime(DateTime value)
		{
			return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Day-first "dd/MM/yyyy HH:mm:ss", the same text as DateUtility.formatDateTime.
		/// </summary>
		public static string toLocaleDateTime(DateTime value)
		{
			return DateUtility.formatDateTime(value);
		}

		/// <summary>
		/// Day-first with milliseconds after a comma: "dd/MM/yyyy HH:mm:ss,fff", for example
		/// "05/03/2024 14:07:09,123".
		/// </summary>
		public static string toLocaleDateTimeMillisComma(DateTime value)
		{
			return string.Format("{0:dd/MM/yyyy HH:mm:ss},{0:fff}", value);
		}

		/// <summary>
		/// Day-first date for file names: "dd-MM-yyyy", for example "05-03-2024".
		/// </summary>
		public static string toLocaleDateLog(DateTime value)
		{
			return value.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Day-first date and time for file names: "dd-MM-yyyy_HH-mm-ss", for example
		/// "05-03-2024_14-07-09".
		/// </summary>
		public static string toLocaleDateTimeLog(DateTime value)
		{
			return value.ToString("dd-MM-yyyy_HH-mm-ss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// PSM010 date field "ddMMyy", for example "050324"; null gives an empty field.
		/// </summary>
		public static string toPSM010Date(DateTime? value)
		{
			return value == null ? "" : value.Value.ToString("ddMMyy", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// PSM010 time field "HHmmss", for example "140709"; null gives an empty field.
		/// </summary>
		public static string toPSM010Time(DateTime? value)
		{
			return value == null ? "" : value.Value.ToString("HHmmss", CultureInfo.InvariantCulture);
		}
	}
}
