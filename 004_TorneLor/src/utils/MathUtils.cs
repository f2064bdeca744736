/*
 * Parsing helpers: hex substrings into long with an optional byte range check, and a lenient
 * number parser that keeps only digits and separators, on which parseInt builds with a default
 * value.
 */
using System;
using TorneLor.utils;

namespace TorneLor.utility
{
	/// <summary>
	/// Class MathUtils
	///
	/// 
	/// </summary>
public partial class MathUtility
{
	public static long getLongHex(string hex, int index, int length, bool isByte)
	{
		hex = StringUtils.substring(hex, index, index + length);
		return getLongHex(hex, isByte);
	}

	public static long getLongHex(string hex, bool isByte)
	{
		long value = 0;
		try
		{
			// HexNumber parsing reads the text as a 64-bit two's-complement value, so "FF" gives
			// 255 while sixteen F digits give -1, which the byte check below rejects.
			value = long.Parse(hex, System.Globalization.NumberStyles.HexNumber);
		}
		catch (Exception e)
		{
			// The original parse exception is replaced; only the offending text is reported.
			throw new InvalidOperationException(string.Format("UNABLE TO PARSE \"{0}\" HEX STRING INTO INTEGER..", hex));
		}
		if (isByte)
		{
			if (value < 0 || value > 255)
			{
				throw new InvalidOperationException(string.Format("HEX STRING \"{0}\" IS NOT A VALID BYTE VALUE! VALUE MUST BE BETWEEN 0 AND 255.", hex));
			}
		}
		return value;
	}

		public static double round(double n, int approx)
		{
			double pow = Math.Pow(10, approx);
			return Math.Round(n * pow) / pow;
		}

    public static int parseInt(string[] values, int index, int defaultvalue)
    {
        if (index < 0 || index >= values.Length)
        {
            return defaultvalue;
        }

        return parseInt(values[index], defaultvalue);
    }

    public static int parseInt(string value, int defaultvalue)
    {
        double? result = parseDouble(value);

        // The parsed value is truncated toward zero, so "3,7" gives 3; unparsable text gives the
        // default.
        return (int)(result == null ? defaultvalue : (Double)result);
    }

    public static double? parseDouble(Object instance)
    {
        if (instance == null)
        {
            return null;
        }

        bool decimalPoint = false;

        string @string = instance.ToString();

        int size = @string.Length;

        AStringBuilder buffer = new AStringBuilder();

        for (int i = 0; i < size; i++)
        {

            // unicode char check

            int code = @string[i];

            // Only '0' to '9' (codes 48 to 57) are kept, and '.' or ',' (46, 44) both become '.';
            // everything else, a minus sign included, is dropped, so "-5" parses as 5 and "12.5
            // kg" as 12.5.
            if ((code >= 48 && code <= 57))
            {
                buffer.Append((char)code);
                // number
            }
            else if ((code == 46 || code == 44))
            {
                // decimal point

                buffer.Append('.');

                if (!decimalPoint)
                {
                    decimalPoint = true;
                }

            }
        }


        double? result = null;

        try
        {
            // More than one separator makes the text invalid, so "1,234.5" becomes "1.234.5",
            // fails and returns null; input with no digits fails the same way.
            result = double.Parse(buffer.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {

        }

        return result;
    }
}
}
