using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace TorneLor.utility
{
	/// <summary>
	/// Java string calls: split on a regular expression, and bytes in a named charset.
	/// </summary>
	public static class StringHelperClass
	{
		/// <summary>
		/// Splits on the regular expression; like Java, trailing empty parts are dropped when
		/// trimTrailingEmptyStrings is set.
		/// </summary>
		public static string[] Split(string source, string regexDelimiter, bool trimTrailingEmptyStrings)
		{
			string[] parts = Regex.Split(source, regexDelimiter);
			if (trimTrailingEmptyStrings && parts.Length > 1)
			{
				int count = parts.Length;
				while (count > 0 && parts[count - 1].Length == 0)
				{
					count--;
				}
				List<string> kept = new List<string>(parts);
				kept.RemoveRange(count, parts.Length - count);
				return kept.ToArray();
			}
			return parts;
		}

		public static byte[] GetBytes(string source, string encoding)
		{
			return Encoding.GetEncoding(encoding).GetBytes(source);
		}
	}
}
