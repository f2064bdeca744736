using System;

namespace TorneLor.util
{
	public class NumericFormatter
	{
		/// <summary>
		/// Returns the first n characters of the whole number, one more when it is negative to
		/// keep the minus sign: 12345 with n=2 gives "12", -12345 gives "-1".
		/// </summary>
		public static string  formatIntegerN(int? value, int n) 
		{
			lock (typeof(NumericFormatter))
			{
				if (value == null || n == 0)
				{
					return null;
				}
				string s = null;
				try
				{
					s = ((int)value).ToString ("F0");
				}
				catch (Exception)
				{
					return s;
				}
				// A number with fewer than n digits is returned whole.
				int length = (int)value >= 0 ? n : n+1;
				return s.Length <= length ? s : s.Substring(0, length);
			}
		}

		public static string  formatDouble3(double? value) 
		{
			lock (typeof(NumericFormatter))
			{
				if (value == null)
				{
					return null;
				}

				string r = null;
				try
				{
					// N3 uses the current culture's group and decimal separators, for example
					// 1234.5 becomes "1,234.500" in en-US.
					r = ((double)value).ToString("N3");
				}
				catch (Exception)
				{
				}
				return r;
			}
		}
	}
}
