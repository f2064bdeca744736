using System;
using System.Globalization;

namespace TorneLor.utility
{
	/// <summary>
	/// Number helpers beside the parsing and hex reading of the other part of this class.
	/// </summary>
	public partial class MathUtility
	{
		/// <summary>
		/// Integer part, cut toward zero.
		/// </summary>
		public static double fix(double value)
		{
			return Math.Truncate(value);
		}

		/// <summary>
		/// True when both values are equal once rounded to the given decimals; two nulls are equal.
		/// </summary>
		public static bool areEqualDouble(double? value1, double? value2, int decimals)
		{
			if (value1 == null || value2 == null)
			{
				return value1 == null && value2 == null;
			}
			return round(value1.Value, decimals) == round(value2.Value, decimals);
		}

		/// <summary>
		/// Plain decimal text with a '.' separator and no exponent; null gives null.
		/// </summary>
		public static string formatFixInvariant(double? value)
		{
			return value == null ? null : value.Value.ToString("0.###############", CultureInfo.InvariantCulture);
		}

		public static string formatThreeValue(object value)
		{
			return TorneLor.util.MathUtil.formatThreeValue(value, false);
		}

		public static int getIntHex(string hex, int index, int length, bool isByte)
		{
			return (int)getLongHex(hex, index, length, isByte);
		}
	}
}
