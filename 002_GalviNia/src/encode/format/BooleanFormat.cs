/*
 * Converts nullable booleans to and from text and bytes. Text and bytes are parsed by the same
 * rule. Both directions write true as "1" and false as "0", so encoded values decode back
 * unchanged, and null stays null.
 */
using System;

namespace GalviNia.encode.format{
public class BooleanFormat : BaseFormat<bool?>
	{
	
		public override bool? decodeText(string text)
		{
			if (text == null || "".Equals(text))
			{
				return null;
			}
			bool? _result = null;
			// Only an exact "1" or a leading y, Y, s, S, t or T means true. So "Si" and "true"
			// give true, while "10" matches neither branch and returns null.
			if (text.Equals("1") || text.StartsWith("y", StringComparison.Ordinal) || text.StartsWith("Y", StringComparison.Ordinal) || text.StartsWith("s", StringComparison.Ordinal) || text.StartsWith("S", StringComparison.Ordinal) || text.StartsWith("t", StringComparison.Ordinal) || text.StartsWith("T", StringComparison.Ordinal))
			{
				_result = true;
			}
			else if (text.Equals("0") || text.StartsWith("f", StringComparison.Ordinal) || text.StartsWith("F", StringComparison.Ordinal) || text.StartsWith("n", StringComparison.Ordinal) || text.StartsWith("N", StringComparison.Ordinal))
			{
				_result = false;
			}
			return _result;
		}

		public override string encodeValue(bool? value)
		{
			string result = null;
			if (value!=null)
			{
				result = value.Equals(true) ? "1" : "0";
			}
			return result;
		}
		
		public override bool? decodeBytes(byte[] textTemp, Property property)
		{
            if (textTemp == null || textTemp.Length == 0)
            {
                return null;
            }
            // The bytes are read as UTF-8 and then tested by the same rules as decodeText.
            String text = System.Text.Encoding.UTF8.GetString(textTemp, 0, textTemp.Length);
			bool? _result = null;
			if (text.Equals("1") || text.StartsWith("y", StringComparison.Ordinal) || text.StartsWith("Y", StringComparison.Ordinal) || text.StartsWith("s", StringComparison.Ordinal) || text.StartsWith("S", StringComparison.Ordinal) || text.StartsWith("t", StringComparison.Ordinal) || text.StartsWith("T", StringComparison.Ordinal))
			{
				_result = new bool?(true);
			}
			else if (text.Equals("0") || text.StartsWith("f", StringComparison.Ordinal) || text.StartsWith("F", StringComparison.Ordinal) || text.StartsWith("n", StringComparison.Ordinal) || text.StartsWith("N", StringComparison.Ordinal))
			{
				_result = new bool?(false);
			}
			return _result;
		}

		public override byte[] encodeBytes(bool? value, Property property)
		{
			byte[] result = new byte [1];
			if (value == null)
			{
				return(null);
			}
			// Writes the ASCII character codes 0x31 or 0x30, not the numbers 1 and 0, so
			// decodeBytes reads them back as text.
			result[0] = Convert.ToByte(value.Equals(true) ? '1' : '0');
			return(result);
		}
	}
}
