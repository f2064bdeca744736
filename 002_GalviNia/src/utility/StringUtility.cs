/*
 * Static text helpers for logging and file naming. format prepares log arguments (nulls, dates,
 * binary headers, control characters) before string.Format, and toSimpleText reduces text to
 * printable ASCII through a lookup table. The remaining helpers split, cut and test strings,
 * returning null, false or '\0' for empty input or indexes past the end instead of throwing.
 */
using TorneLor.utility;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.sms;
using GalviNia.message.tcp;
using GalviNia.utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GalviNia.utility
{

    public class StringUtility
    {
      
        /// <summary>
        /// Replacement characters for some code points above 127, used by toSimpleText; codes with
        /// no entry become '?'.
        /// </summary>
        private static readonly HashMap<int?, char?> CHARACTERS_CONVERSION;

        static StringUtility()
        {
            //see: https://www.asciitable.com/index/asciifull.gif
            CHARACTERS_CONVERSION = new HashMap<int?, char?>();
            CHARACTERS_CONVERSION[128] = 'C';
            CHARACTERS_CONVERSION[129] = 'u';
            CHARACTERS_CONVERSION[130] = 'e';
            CHARACTERS_CONVERSION[131] = 'a';
            CHARACTERS_CONVERSION[132] = 'a';
            CHARACTERS_CONVERSION[133] = 'a';
            CHARACTERS_CONVERSION[134] = 'a';
            CHARACTERS_CONVERSION[135] = 'c';
            CHARACTERS_CONVERSION[136] = 'e';
            CHARACTERS_CONVERSION[137] = 'e';
            CHARACTERS_CONVERSION[138] = 'e';
            CHARACTERS_CONVERSION[139] = 'i';
            CHARACTERS_CONVERSION[140] = 'i';
            CHARACTERS_CONVERSION[141] = 'i';
            CHARACTERS_CONVERSION[142] = 'A';
            CHARACTERS_CONVERSION[143] = 'A';
            CHARACTERS_CONVERSION[144] = 'E';
            CHARACTERS_CONVERSION[145] = 'e';
            CHARACTERS_CONVERSION[146] = 'E';
            CHARACTERS_CONVERSION[147] = 'o';
            CHARACTERS_CONVERSION[148] = 'o';
            CHARACTERS_CONVERSION[149] = 'o';
            CHARACTERS_CONVERSION[150] = 'u';
            CHARACTERS_CONVERSION[151] = 'u';
            CHARACTERS_CONVERSION[152] = 'y';
            CHARACTERS_CONVERSION[153] = 'O';
            CHARACTERS_CONVERSION[154] = 'U';
            CHARACTERS_CONVERSION[155] = 'c';
            CHARACTERS_CONVERSION[156] = '£';
            CHARACTERS_CONVERSION[159] = 'f';
            CHARACTERS_CONVERSION[160] = 'a';
            CHARACTERS_CONVERSION[161] = 'i';
            CHARACTERS_CONVERSION[162] = 'o';
            CHARACTERS_CONVERSION[163] = 'u';
            CHARACTERS_CONVERSION[164] = 'n';
            CHARACTERS_CONVERSION[165] = 'N';
        }

        /// <summary>
        /// Every character outside ' '..'~' other than CR and LF is replaced from the table, or by
        /// '?' when the lookup yields null; a tab (9) has no entry, so it becomes '?'. The builder
        /// is edited by index, so the length never changes. text must not be null, because ToString
        /// is called on it.
        /// </summary>
        public static string toSimpleText(object text)
        {
            AStringBuilder builder = null;
            if (text is AStringBuilder)
            {
                builder = (AStringBuilder)text;
            }
            else
            {
                builder = new AStringBuilder(text.ToString());
            }
            for (int i = builder.Length, j = 0; j < i; j++)
            {
                char c = builder[j];
                switch (c)
                {
                    // Line breaks are kept as they are.
                    case '\n':
                        continue;
                    case '\r':
                        continue;
                }
                if (c < ' ' || c > '~')
                {
                    char? t = CHARACTERS_CONVERSION[Convert.ToInt32(c)];
                    if (t == null)
                    {
                        c = '?';
                    }
                    else
                    {
                        c = t.Value;
                    }
                    builder[j] = c;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Makes control characters visible in logs: "a\r\nb" becomes "a#13;#10;b", and STX and ETX
        /// become #STX; and #ETX;. Null and empty text are returned unchanged.
        /// </summary>
        private static string to1310(string text)
        {
            if (text == null || text.Length == 0)
            {
                return text;
            }
            return text.Replace("\r", "#13;").Replace("\n", "#10;").Replace("\u0002", "#STX;").Replace("\u0003", "#ETX;");
        }

        /// <summary>
        /// Writes the converted values back into args, so the caller's array is changed. With no
        /// args the message is returned without going through string.Format; a message that is
        /// already formatted, whose braces come from the data it shows, is returned as it is.
        /// </summary>
        public static string format(string message, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return message;
            }
            // Example: format("ID {0} AT {1}", 5, null) rewrites args to "5" and "NULL" and
            // returns "ID 5 AT NULL".
            for (int i = 0; i < args.Length; i ++)
            {
                object o = args[i];
                if (o == null)
                {
                    o = "NULL";
                }
                else if (o is DateTime)
                {
                    o = DateUtility.formatDateTime((DateTime)o);
                }
                else if (typeof(Header<,>).GetTypeInfo().IsAssignableFrom(o.GetType().GetTypeInfo()))
                {
                    // Headers are shown as ClassName(content). A firmware payload is summarised by
                    // its address count and anything else by MessageAsText; ClassUnknown is used
                    // when the header carries no message.
                    string textOrBuffer = null;
                    object header = o;
                    BinFirmware firmware = getBinFirmware<BinHeader, BinMessage>(header as BinHeader);
                    if (firmware != null)
                    {
                        textOrBuffer = string.Format("FIRMWARE OF {0:D} ADDRESSES", firmware.AddressesSize);
                    }
                    else
                    {
                        textOrBuffer = ((BinHeader)header).MessageAsText;
                    }
                    string className = "ClassUnknown";
                    if (((BinHeader)header).Message != null)
                    {
                        className = ((BinHeader)header).Message.GetType().Name;
                    }
                    AStringBuilder sb = new AStringBuilder();
                    sb.Append(className);
                    sb.Append("(").Append(textOrBuffer).Append(")");
                    o = sb.ToString();
                }
                else
                {
                    // Any other value is converted to a string with its control characters made
                    // visible.
                    o = to1310(o.ToString());
                }
                args[i] = o;
            }
            try
            {
                // A FormatException, such as one from a lone brace in message, returns message
                // unformatted; args have already been rewritten by then.
                return string.Format(message, args);
            }
            catch (FormatException)
            {
                return message;
            }
        }

        /// <summary>
        /// Returns the firmware content only for a BinHeader whose operation ID is 105. Null, SMS
        /// and TCP headers give null, and so does any exception.
        /// </summary>
        private static BinFirmware getBinFirmware<T, M>(Header<M, T> header) where T : Header<M, T> where M : Message<T, M>
        {
            if (header == null || (object)header is SmsHeader)
            {
                return null;
            }
            BinFirmware firmware = null;
            try
            {
                BinHeader binHeader = null;
                if ((object)header is TcpHeader)
                {
                    TcpHeader tcpHeader = (object)header as TcpHeader;
                    if (tcpHeader.hasOperationID(302))
                    {
                        TcpTransportMessage transportMessage = tcpHeader.getContent<TcpTransportMessage>();
                        if (transportMessage != null)
                        {
                            if (transportMessage.hasFormat(1))
                            {
                                //NOT IMPLEMENTED, IS REQUIRED ONLY LOG SUPPORT 
                            }
                        }
                    }
                }
                else if ((object)header is BinHeader)
                {
                    binHeader = (object)header as BinHeader;
                }
                if (binHeader != null)
                {
                    if (binHeader.hasOperationID(105))
                    {
                        firmware = binHeader.getContent<BinFirmware>();
                    }
                }
            }
            catch (Exception)
            {
                firmware = null;
            }
            return firmware;
        }

        /// <summary>
        /// True only when text is non-empty and every character equals compare: "---" with '-'
        /// gives true, while "" and null give false.
        /// </summary>
        public static bool isOnlyCharacter(string text, char compare)
        {
            if (text == null || text.Length == 0)
            {
                return false;
            }
            bool only = true;
            for (int i = 0; i < text.Length; i ++)
            {
                if (text[i] != compare)
                {
                    only = false;
                    break;
                }
            }
            return only;
        }

        public static string[] splitText(string input, char splitter)
        {
            return splitText(input, splitter, false);
        }

        /// <summary>
        /// Null or empty input returns null, not an empty array. Each splitter ends a token and
        /// empty tokens are kept, so the result has one more entry than there are splitters:
        /// "a,,b," gives "a", "", "b", "". trim strips whitespace from each token only.
        /// </summary>
        public static string[] splitText(string input, char splitter, bool trim)
        {
            if (input == null || input.Length == 0)
            {
                return null;
            }
            IList<string> tokens = new List<string>();
            AStringBuilder token = new AStringBuilder();
            string tokenString;
            for (int i = 0; i < input.Length; i ++)
            {
                char ch = input[i];
                if (ch == splitter)
                {
                    tokenString = token.ToString();
                    if (trim)
                    {
                        tokenString = tokenString.Trim();
                    }
                    tokens.Add(tokenString);
                    token = new AStringBuilder();
                    continue;
                }
                token.Append(ch);
            }
            tokenString = token.ToString();
            if (trim)
            {
                tokenString = tokenString.Trim();
            }
            tokens.Add(tokenString);
            return tokens.ToArray();
        }

        /// <summary>
        /// Returns null for null or empty text, for an endIndex not greater than startIndex, and
        /// for a startIndex at or past the end. endIndex is clamped to the length, so
        /// substring("abc", 1, 10) is "bc". A negative startIndex reaches Substring, which throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string substring(string text, int startIndex, int endIndex)
        {
            string tmp = null;
            if (text != null && text.Length > 0)
            {
                if (endIndex > startIndex)
                {
                    int till = text.Length;
                    if (startIndex < till)
                    {
                        if (endIndex > till)
                        {
                            endIndex = till;
                        }
                        tmp = text.Substring(startIndex, endIndex - startIndex);
                    }
                }
            }
            return tmp;
        }

        /// <summary>
        /// Gives '\0' wherever substring gives null, for example charAt("abc", 3).
        /// </summary>
        public static char charAt(string text, int index)
        {
            string s = substring(text, index, index + 1);
            char ch = '\0';
            if (s != null)
            {
                ch = s[0];
            }
            return ch;
        }

        /// <summary>
        /// Replaces each of \ / : ? * " &lt; &gt; | with '_', so "a/b:c" becomes "a_b_c"; null
        /// stays null.
        /// </summary>
        public static string ensureFilename(string name)
        {
            if (name == null)
            {
                return null;
            }
            name = name.Replace("\\", "_");
            name = name.Replace("/", "_");
            name = name.Replace(":", "_");
            name = name.Replace("?", "_");
            name = name.Replace("*", "_");
            name = name.Replace("\"", "_");
            name = name.Replace("<", "_");
            name = name.Replace(">", "_");
            name = name.Replace("|", "_");
            return name;
        }

        public StringUtility()
        {
        }
    }
}
