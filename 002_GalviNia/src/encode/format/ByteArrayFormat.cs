/*
 * Carries raw byte arrays through a semicolon-separated text protocol by mapping each byte to one
 * ISO-8859-1 character and escaping the characters that would break a field. escape and descape
 * are inverses: '&' is doubled, ';' becomes "&X", and line feed, carriage return, STX and ETX
 * become '&' followed by the character shifted up by 'A'. The byte forms add a UTF-8 step over the
 * escaped text and reverse the whole array on big-endian machines, the same way in both
 * directions.
 */
using GalviNia.message;
using System;
using TorneLor.utility;

namespace GalviNia.encode.format{
public class ByteArrayFormat : BaseFormat<ByteArray>
	{
		public const char TEXTFLDSEP_CHAR = ';';
		public const char TEXTFLDSEP_ESCCHAR = 'X';
		public const char ESCAPE_CHAR = '&';
		public const char STX = (char)2;
		public const char ETX = (char)3;
		public const char CARRIAGE_RETURN = '\r';
		public const char LINE_FEED = '\n';
		public const char ESCAPE_OFFSET = 'A';

		string escape(string input)
		{
			if (input == null)
				return null;
			if (input.Length == 0)
				return "";
			var sb = new AStringBuilder();
			int i = 0;
            int len = input.Length;
            while (i < len) {
                int c = char.ConvertToUtf32(input, i++);
                switch (c) {
                case ESCAPE_CHAR:
                    sb.Append(ESCAPE_CHAR);
                    sb.Append(ESCAPE_CHAR);
                    continue;
                case TEXTFLDSEP_CHAR:
                    sb.Append(ESCAPE_CHAR);
                    sb.Append(TEXTFLDSEP_ESCCHAR);
                    continue;
                case LINE_FEED:
                case CARRIAGE_RETURN:
                case STX:
                case ETX:
                    sb.Append(ESCAPE_CHAR);
                    // Shifts the control code into a printable letter: line feed (10) plus 'A'
                    // (65) gives 'K', so a line feed becomes "&K".
                    sb.Append(char.ConvertFromUtf32((int)(c + ESCAPE_OFFSET)));
                    continue;
                default:
                    sb.Append(char.ConvertFromUtf32(c));
                    continue;
                }
            }
            return sb.ToString();
		}

		string descape(string input)
		{
			if (input == null)
				return null;
			if (input.Length == 0)
				return "";
			var sb = new AStringBuilder();
            int i = 0;
            int len = input.Length;
            bool finished = false;
            while (!finished && i < len) {
                int c = char.ConvertToUtf32(input,i++);
                // An unescaped ';' ends the field, so only the text before the first separator is
                // decoded and the rest is ignored.
                if (c == TEXTFLDSEP_CHAR) {
                    finished = true;
                    break;
                }
                if (c == ESCAPE_CHAR) {
                    c = char.ConvertToUtf32(input,i++);
                    switch (c) {
                    case ESCAPE_CHAR:
                        sb.Append(ESCAPE_CHAR);
                        continue;
                    case 'X':
                        sb.Append(';');
                        continue;
                    default:
                        // Any other escaped letter is shifted back by 'A', undoing the
                        // control-character mapping: "&N" yields a carriage return (78 - 65 = 13).
                        sb.Append(char.ConvertFromUtf32((c - ESCAPE_OFFSET)));
                        continue;
                    }
                }
                sb.Append(char.ConvertFromUtf32(c));
            }
            return sb.ToString();
		}

		public override ByteArray decodeText(String text)
		{
		    ByteArray _object = null;
            if (text != null)
            {
                byte[] bytes = StringHelperClass.GetBytes(descape(text), "ISO-8859-1");
                _object = new ByteArray { Bytes = bytes };
            }
            return _object;
		}

		public override string encodeValue(ByteArray value)
		{
		    String result = null;
            if (value != null)
            {
                // ISO-8859-1 maps every byte 0-255 to the character with the same code. For
                // example, {0x41,0x3B,0x0A} becomes "A;" plus a line feed, which then escapes to
                // "A&X&K".
                result = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(value.Bytes, 0, value.Bytes.Length);
                result = escape(result);
            }
            return result;
		}
		
		public override ByteArray decodeBytes(byte[] text, Property property)
		{
            ByteArray _object = null;
            if (text != null)
            {
                if (System.BitConverter.IsLittleEndian == false)
                {
                    Array.Reverse(text);
                }
                string temp = System.Text.Encoding.UTF8.GetString(text, 0,text.Length);
                byte[] bytes = StringHelperClass.GetBytes(descape(temp), "ISO-8859-1");
                _object = new ByteArray { Bytes = bytes };
			}
			return _object;
		}

		public override byte[] encodeBytes(ByteArray value, Property property)
		{
		    string result = null;
            byte[] _result;
            if (value != null)
            {
                // Like encodeValue, this reads the bytes as ISO-8859-1, so every byte value
                // round-trips.
                string temp = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString((byte[])Convert.ChangeType(value.Bytes, typeof(byte[])), 0, value.Bytes.Length);
                result = escape(temp);
            }
            if (result == null)
            {
                return null;
            }
            // Characters above 0x7F take two bytes in UTF-8, so the output can be longer than the
            // input; decodeBytes undoes this with UTF-8 decoding.
            _result=System.Text.Encoding.UTF8.GetBytes( result.ToCharArray() ,0,result.Length);
			if (System.BitConverter.IsLittleEndian == false)
            {
                Array.Reverse(_result);
            }
            return (_result);
		}
	}
}
