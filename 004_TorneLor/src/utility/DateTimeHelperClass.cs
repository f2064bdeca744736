/*
 * Gives the current UTC time as whole milliseconds since the Unix epoch; the cast cuts off any
 * fraction.
 */
using System;

namespace TorneLor.utility
{

	public static class DateTimeHelperClass
	{
		private static readonly DateTime Jan1st1970 = new DateTime
		   (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Get extra long current timestamp
		/// </summary>
		public static long CurrentUnixTimeMillis()
		{
			return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
		}
	}

}
