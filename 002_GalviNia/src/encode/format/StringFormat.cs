/*
 * Converts strings to and from an escaped form. encodeValue and decodeText use escape and descape,
 * which also escape the ';' field separator. encodeBytes and decodeBytes use the binary variants,
 * which leave ';' literal and carry the text as a NUL-terminated UTF-8 byte array bounded by the
 * property's MaxByteSize. Every escape form turns '&', control codes and code points above 0xFF
 * into '&' sequences, so encoded text holds no raw control characters. Decoding stops at the first
 * raw control character, and in text form also at the first raw ';'.
 */
using System;
using TorneLor.utility;
using GalviNia.encode.annotation;
using GalviNia.logger;

namespace GalviNia.encode.format
{
	public class StringFormat : BaseFormat<string>
	{
		/*
		 * Separator between text fields.
		 */
		public const char TEXTFLDSEP_CHAR = ';';
		/// <summary>
		/// The escape methods below write literal characters rather than these constants, so
		/// changing a constant does not change the encoding.
		/// </summary>
		public const char TEXTFLDSEP_ESCCHAR = 'X';
		/*
		 *  escape sequences
		 */
		public const char ESCAPE_CHAR = '&';
		public const char ESCAPE_00_09_OFFSET = '0'; /* 0..9 --> &0..&9 */
		public const char ESCAPE_10_31_OFFSET = 'A'; /* 10..31 --> &A..&V */
		public const char CODEPOINT_ESCCHAR = 'u'; /* code point */

		private int? parseCodePoint(string text)
		{
			int? codePoint = null;
			try
			{
				// Uses the current culture. Any parse failure, including an empty string, gives
				// null, which the descape methods turn into "?".
				codePoint = int.Parse(text);
			}
			catch (Exception)
			{
			}
			return codePoint;
		}

		/// <summary>
		/// Text escaping: '&amp;' becomes "&amp;&amp;", ';' becomes "&amp;X", control codes become
		/// "&amp;0".."&amp;9" or "&amp;A".."&amp;V", and code points above 0xFF become
		/// "&amp;u&lt;decimal&gt;X". A '\0' ends the output early.
		/// </summary>
		private string escape(string input)
		{
			if (input == null)
			{
				return null;
			}
			if (input.Length == 0)
			{
				return "";
			}

			AStringBuilder sb = new AStringBuilder();
			int offset = 0;
			int length = input.Length;
			bool doContinue = false;
			// Example: "a;b\n" becomes "a&Xb&A". ';' maps to "&X", and '\n' (10) maps to 'A' + 0.
			// A lone surrogate makes ConvertToUtf32 throw, and encodeValue reports the exception.
			while (!doContinue && (offset < length))
			{
				// Reads one code point per step, so a surrogate pair is emitted as a single code
				// point.
				int codepoint = char.ConvertToUtf32(input, offset);
				offset += char.IsSurrogatePair(input, offset) ? 2 : 1;
				if (codepoint > 0xFF)
				{
					/* Escape Unicode code points above 0xFF with &u<codepoint>X.
					 */
					sb.Append(char.ConvertFromUtf32('&'));
					sb.Append(char.ConvertFromUtf32('u'));
					// Written in decimal here, as parseCodePoint reads it back as decimal.
					sb.Append(codepoint.ToString());
					sb.Append(char.ConvertFromUtf32('X'));
				}
				else
				{
					switch (codepoint)
					{
						case '\0':
							doContinue = true;
							break;

						case '&':
							sb.Append(char.ConvertFromUtf32('&'));
							sb.Append(char.ConvertFromUtf32('&'));
							break;

						case ';':
							sb.Append(char.ConvertFromUtf32('&'));
							sb.Append(char.ConvertFromUtf32('X'));
							break;

						default:
							// Codes 0 to 9 map to '0'..'9', and 10 to 31 map to 'A'..'V'. For
							// example, 31 gives 'A' + 21 = 'V'. Codes 0x80 to 0xFF are copied
							// unchanged.
							if (codepoint < ' ')
							{
								sb.Append(char.ConvertFromUtf32('&'));
								if (codepoint < 10)
								{
									sb.Append(char.ConvertFromUtf32(codepoint + '0'));
								}
								else
								{
									sb.Append(char.ConvertFromUtf32(codepoint + 'A' - 10));
								}
							}
							else
							{
								sb.Append(char.ConvertFromUtf32(codepoint));
							}
							break;
					}
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Same mapping as escape, but ';' is copied as is, because binary fields are bounded by
		/// byte size rather than by a separator.
		/// </summary>
		private string escapeBinary(string input)
		{
			if (input == null)
			{
				return null;
			}
			if (input.Length == 0)
			{
				return "";
			}

			AStringBuilder sb = new AStringBuilder();
			int offset = 0;
			int length = input.Length;
			bool doContinue = false;
			while (!doContinue && (offset < length))
			{
				int codepoint = char.ConvertToUtf32(input, offset);
				offset += char.IsSurrogatePair(input, offset) ? 2 : 1;
				if (codepoint > 0xFF)
				{
					/*
					 * Escape Unicode code points above 0xFF with &u<codepoint>X.
					 */
					sb.Append(char.ConvertFromUtf32('&'));
					sb.Append(char.ConvertFromUtf32('u'));
					sb.Append(codepoint.ToString());
					sb.Append(char.ConvertFromUtf32('X'));
				}
				else
				{
					switch (codepoint)
					{
						case '\0':
							doContinue = true;
							break;

						case '&':
							sb.Append(char.ConvertFromUtf32('&'));
							sb.Append(char.ConvertFromUtf32('&'));
							break;

						default:
							if (codepoint < 0x20)
							{
								sb.Append(char.ConvertFromUtf32(0x26));
								if (codepoint < 10)
								{
									sb.Append(char.ConvertFromUtf32((char)(codepoint + '0')));
								}
								else
								{
									sb.Append(char.ConvertFromUtf32((char)(codepoint + 'A' - 10)));
								}
							}
							else
							{
								sb.Append(char.ConvertFromUtf32(codepoint));
							}
							break;
					}
				}
			}
			return sb.ToString();
		}

		private string descape(string input)
		{
			if (input == null)
			{
				return null;
			}
			if (input.Length == 0)
			{
				return "";
			}

			AStringBuilder sb = new AStringBuilder();
			int offset = 0;
			int length = input.Length;
			int c;
			bool doContinue = false;
			while (!doContinue && (offset < length))
			{
				c = char.ConvertToUtf32(input, offset);
				offset += char.IsSurrogatePair(input, offset) ? 2 : 1;
				// A raw ';' or control character ends the value, so anything after the first
				// unescaped separator is not decoded.
				if ((c == ';') || (c < ' '))
				{
					doContinue = true;
					break;
				}
				else if (c == '&')
				{
					// Moves past only the single char after '&'. If '&' is the last char,
					// ConvertToUtf32 throws and decodeText reports it.
					c = char.ConvertToUtf32(input, offset++);
					switch (c)
					{
						case '&':
							sb.Append(char.ConvertFromUtf32('&'));
							break;

						// 'X' right after '&' stands for ';'. After "&u" digits, 'X' ends the code
						// point instead.
						case 'X':
							sb.Append(char.ConvertFromUtf32(';'));
							break;

						case 'u':
							// Unicode code point escape sequence
							AStringBuilder sb2 = new AStringBuilder();
							c = char.ConvertToUtf32(input, offset);
							while (c != 'X' && (offset = offset + 1) < length)
							{
								sb2.Append(char.ConvertFromUtf32(c));
								c = char.ConvertToUtf32(input, offset);
							}
							int? codePoint = this.parseCodePoint(sb2.ToString());
							if (codePoint.HasValue)
							{
								sb.Append(char.ConvertFromUtf32(codePoint.Value));
							}
							else
							{
								sb.Append("?");
							}
							offset++;
							break;

						default:
							if ((c >= '0') && (c <= '9'))
							{
								sb.Append(char.ConvertFromUtf32((c - '0')));
								break;
							}
							else
							{
								// Any other character after '&' is dropped together with the '&'.
								if ((c >= 'A') && (c <= 'V'))
								{
									sb.Append(char.ConvertFromUtf32((c - 'A' + 10)));
								}
							}
							break;
					}
				}
				else
				{
					sb.Append(char.ConvertFromUtf32(c));
				}
			}
			return sb.ToString();
		}

		private string descapeBinary(string input)
		{
			if (input == null)
			{
				return null;
			}
			if (input.Length == 0)
			{
				return "";
			}
			AStringBuilder sb = new AStringBuilder();
			int offset = 0;
			int length = input.Length;
			int c;
			bool doContinue = false;
			while (!doContinue && (offset < length))
			{
				c = char.ConvertToUtf32(input, offset);
				offset += char.IsSurrogatePair(input, offset) ? 2 : 1;
				// Stops at the first control character, including the '\0' that encodeBytes
				// appends, so any bytes after it are ignored.
				if (c < ' ')
				{
					doContinue = true;
					break;
				}
				else if (c == '&')
				{
					c = char.ConvertToUtf32(input, offset++);
					// There is no 'X' case here. "&X" falls to default, where 'X' lies past 'V',
					// so it is dropped.
					switch (c)
					{
						case '&':
							sb.Append(char.ConvertFromUtf32('&'));
							break;

						case 'u':
							// Unicode code point escape sequence
							AStringBuilder sb2 = new AStringBuilder();
							c = char.ConvertToUtf32(input, offset);
							while (c != 'X' && (offset = offset + 1) < length)
							{
								sb2.Append(char.ConvertFromUtf32(c));
								c = char.ConvertToUtf32(input, offset);
							}
							int? codePoint = this.parseCodePoint(sb2.ToString());
							if (codePoint.HasValue)
							{
								sb.Append(char.ConvertFromUtf32(codePoint.Value));
							}
							else
							{
								sb.Append("?");
							}
							offset++;
							break;

						default:
							if ((c >= '0') && (c <= '9'))
							{
								sb.Append(char.ConvertFromUtf32((c - '0')));
								break;
							}
							else
							{
								if ((c >= 'A') && (c <= 'V'))
								{
									sb.Append(char.ConvertFromUtf32((c - 'A' + 10)));
								}
							}
							break;
					}
				}
				else
				{
					sb.Append(char.ConvertFromUtf32(c));
				}
			}
			return sb.ToString();
		}

		public override string decodeText(string text)
		{
			string value = null;
			if (text != null)
			{
				try
				{
					value = descape(text);
				}
				catch (Exception e)
				{
					// Passes the failure and the input to LoggingException.throwException.
					LoggingException.throwException(string.Format("UNABLE TO DECODE \"{0}\" TEXT, ARE YOU SURE THAT IS A ESCAPED STRING?", text), new object[] { text });
				}
			}
			return value;
		}

		public override string encodeValue(string value)
		{
			string text = null;
			if (value != null)
			{
				try
				{
					text = escape(value);
				}
				catch (Exception e)
				{
					LoggingException.throwException(string.Format("UNABLE TO ENCODE \"{0}\" TEXT, ARE YOU SURE THAT IS A DESCAPED STRING?", value), new object[] { value });
				}
			}
			return text;
		}

		public override string decodeBytes(byte[] text, Property property)
		{
			string value = null;
			if (text != null)
			{
				try
				{
					// Reverses the caller's array in place on big-endian hosts, matching the
					// reversal in encodeBytes.
					if (!BitConverter.IsLittleEndian)
					{
						Array.Reverse(text);
					}
					string text2 = System.Text.Encoding.UTF8.GetString(text, 0, text.Length);
					value = descapeBinary(text2);
				}

				catch (Exception e)
				{
					LoggingException.throwException(string.Format("UNABLE TO DECODE \"{0}\" TEXT, ARE YOU SURE THAT IS A ESCAPED STRING?", text), new object[] { text });
				}
			}
			return value;
		}

		public override byte[] encodeBytes(string value, Property property)
		{
			string text = null;
			if (value != null)
			{
				try
				{
					text = escapeBinary(value);
				}
				catch (Exception e)
				{
					LoggingException.throwException(string.Format("UNABLE TO ENCODE \"{0}\" TEXT, ARE YOU SURE THAT IS A DESCAPED STRING?", value), new object[] { value });
				}
			}
			// Reserves one slot for the terminator when the text is too long. With MaxByteSize 8,
			// "abcdefghij" is cut to 7 chars, giving "abcdefg\0". "abc" gives "abc\0". The count
			// is in UTF-16 chars, and each char from 0x80 to 0xFF becomes two UTF-8 bytes.
			int bytes = property.MaxByteSize <= text.Length ? property.MaxByteSize - 1 : text.Length;
			/* ensure that the string is null terminated */
			text = text.Insert(bytes, "\0");
			// Encodes only the kept chars plus the inserted '\0', so the tail after the terminator
			// is discarded.
			byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(text.ToCharArray(), 0, bytes + 1);
			if (!BitConverter.IsLittleEndian)
			{
				Array.Reverse(textBytes);
			}
			return textBytes;
		}
	}
}
