/*
 * String helpers: a null-safe ToString, placeholder formatting that accepts both #n and {n},
 * splitting on a single character, and doubling of percent signs that do not start a conversion.
 */
using System;
using System.Linq;
using TorneLor.utility;
using System.Collections.Generic;


namespace TorneLor.util
{
	public class StringUtil
	{
		public static string ToString(object value)
		{
			if (value == null)
			{
				// Null prints as the literal text "NULL", which is also what format substitutes
				// for a null argument.
				return "NULL";
			}
			string ss = null;

			if (value is DateTime)
			{
				ss = DateFormatter.toLocaleDateTime((DateTime) value);
			}
			else
			{
				ss = value.ToString();
			}
			return ss;
		}

		/// <summary>
		/// Format string with arguments, placeholders #0 or {0} are replaced with the string value of the argument.
		/// </summary>
		/// <param name="message">message</param>
		///  <param name="args">arguments args</param>
		/// <returns>formatted string</returns>
		public static string format(string message, params object[] args)
		{
			// Both placeholder styles are substituted before String.Format runs, so "#0 and {1}"
			// with "a", "b" gives "a and b".
			for (int i = 0; i < args.Length; i++)
			{
				// Java MessageFormat vs DotNet String.Format
				message = message.Replace("#"+i, StringUtil.ToString(args[i]));
				message = message.Replace("{"+i+"}", StringUtil.ToString(args[i]));
			}
			try
			{
				message = String.Format(message, args);
			}
			catch (FormatException)
			{
				// Literal braces remain as text; placeholders are already substituted above.
			}
			return message;
		}

		public static string[] splitText(string input, char splitter, bool trim)
		{
			if (input == null || input.Length == 0)
			{
				// Empty input gives null rather than an empty array; any other input gives at
				// least one element.
				return null;
			}
			IList<string> result = new List<string>();
			AStringBuilder sb = new AStringBuilder();
			foreach (char c in input)
			{
				if (c == splitter)
				{
					string s = sb.ToString();
					if (trim)
					{
						s = s.Trim();
					}
					// Each splitter closes a field, so consecutive or trailing splitters give
					// empty fields: "a, b,," split on ',' with trim gives "a", "b", "", "".
					result.Add(s);
					sb = new AStringBuilder();
				}
				else
				{
					sb.Append(c);
				}
			}
			string last = sb.ToString();
			if (trim)
			{
				last = last.Trim();
			}
			result.Add(last);
			return result.ToArray();
		}

		public static string replaceNotConversionPercentChar(string text)
		{
			// A percent sign followed by a digit, letter, '.' or ',' is kept, any other is
			// doubled, and a final lone '%' stays single: "50% off" becomes "50%% off" and "%d%"
			// stays "%d%".
			if (text == null || !text.Contains("%"))
			{
				return text;
			}
			AStringBuilder result = new AStringBuilder();
			int startIndex = 0;
			for (int index = text.IndexOf("%",startIndex, StringComparison.Ordinal); index != -1; index = text.IndexOf("%", startIndex, StringComparison.Ordinal))
			{
				result.Append(text.Substring(startIndex,(index - startIndex)));
				startIndex = index + 1;
				if (startIndex >= text.Length)
				{
					result.Append("%");
					break;
				}
				char c = text[startIndex];
				if ((c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c == '.') || (c == ','))
				{
					// The accepted character is consumed here, so the next search starts after it.
					result.Append("%").Append(c);
					startIndex = startIndex + 1;
					if (startIndex < text.Length)
					{
						continue;
					}
					break;
				}
				result.Append("%%");
			}
			if (startIndex < text.Length)
			{
				result.Append(text.Substring(startIndex,(text.Length - startIndex)));
			}
			return result.ToString();
		}
	}
}
