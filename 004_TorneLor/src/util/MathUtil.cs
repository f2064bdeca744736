/*
 * Static numeric helpers: fixed-decimal formatting of a boxed double, lenient parsing that yields
 * null instead of throwing, conversion between null and NaN, NaN-aware running minimum and
 * maximum, rounding to a number of decimals, and a test for boxed numeric types.
 */
using System;
using System.Numerics;
using TorneLor.utility;

namespace TorneLor.util
{
	public static class MathUtil
	{
		public static string formatOneValue(object value, bool signed)
		{
			string result = null;
			if (value != null)
			{
				try
				{
					// The object must box a double exactly; a boxed int or float throws
					// InvalidCastException, which is caught and gives null. With signed, 3.14
					// becomes "+3.1" and -2.06 "-2.1"; zero uses the first section, "+0.0". The
					// decimal separator follows the current culture.
					if (signed) {
						
						// 1 Decimal format Sign
						result = ((double)value).ToString ("+0.0;-0.0"); 
					}
					else 
					{
						result = ((double)value).ToString ("0.0;-0.0"); 
					} 
				}
				catch (Exception)
				{
					return result;
				}
			}
			return result;
		}

		public static string formatTwoValue(object value, bool signed)
		{
			string result = null;
			if (value != null)
			{
				try
				{
					if (signed) {
						
						// 2 Decimal format Sign
						result = ((double)value).ToString ("+0.00;-0.00"); 
					}
					else 
					{
						result = ((double)value).ToString ("0.00;-0.00"); 
					} 
				}
				catch (Exception)
				{
					return result;
				}
			}
			return result;
		}

		public static string formatThreeValue(object value, bool signed)
		{
			string result = null;
			if (value != null)
			{
				try
				{
					if (signed) {
						result = ((double)value).ToString ("+0.000;-0.000");
					}
					else
						result = ((double)value).ToString ("0.000;-0.000");
				}
				catch (Exception)
				{
					return result;
				}
			}
			return result;
		}

		public static int? parseInteger(string value)
		{
			int? i = null;
			if (value != null && value.Length > 0)
			{
				try
				{
					// int.Parse uses the current culture; text like "12a" or a value past the int
					// range throws and leaves null.
					i = int.Parse(value);
				}
				catch (Exception)
				{
				}
			}
			return i;
		}

		public static double? parseDouble(string value)
		{
			double? value2 = null;
			if (value != null && value.Length > 0)
			{
				try
				{
					value2 = double.Parse(value);
				}
				catch (Exception)
				{
				}
			}
			return value2;
		}

		/// <summary>
		/// toNaN and toNull are inverses: null becomes NaN and NaN becomes null, while other values
		/// pass through.
		/// </summary>
		public static double toNaN(double? value)
		{
			if (value == null)
			{
				value = double.NaN;
			}
			return (double)value;
		}

		public static double? toNull(double? value)
		{
			if (value != null && double.IsNaN((double)value))
			{
				return null;
			}
			return value;
		}

		public static double swapMin(double currentMin, double value)
		{
			// NaN input is ignored and a NaN current minimum is replaced by the first real value:
			// swapMin(NaN, 5) gives 5, swapMin(5, 3) gives 3 and swapMin(3, NaN) stays 3.
			if (double.IsNaN(value))
			{
				return currentMin;
			}
			if (!double.IsNaN(currentMin) && value >= currentMin)
			{
				return currentMin;
			}
			return value;
		}

		public static double swapMax(double currentMax, double value)
		{
			if (double.IsNaN(value))
			{
				return currentMax;
			}
			if (!double.IsNaN(currentMax) && value <= currentMax)
			{
				return currentMax;
			}
			return value;
		}

		public static double round(double n, int approx)
		{
			// Math.Round rounds midpoints to even: round(3.14159, 2) gives 3.14, while
			// round(0.125, 2) scales to 12.5 and gives 0.12.
			double pow = Math.Pow(10, approx);
			return Math.Round(n * pow) / pow;
		}

		public static bool IsNumber(this object value)
		{
			// Checks the runtime type of the boxed value, so a numeric string such as "5" or a
			// char gives false.
			return value is sbyte
				|| value is byte
				|| value is short
				|| value is ushort
				|| value is int
				|| value is uint
				|| value is long
				|| value is ulong
				|| value is float
				|| value is double
				|| value is decimal
				|| value is BigInteger;
		}


	}
}
