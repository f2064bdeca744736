/*
 * Static string helpers for placeholder formatting, text splitting, cutting characters from either
 * end, hex output of bytes and marker text for path separators. Splitting can trim pieces, stop
 * after a set number of splitters, and join back fields cut inside double quotes. splitText makes
 * one pass over the input and, when asked, passes its pieces to rebuildCsvSplitValues. splitAll
 * runs splitText once for each splitter character over the pieces left by the previous round. The
 * class keeps no state apart from its constants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorneLor.util;

namespace TorneLor.utility
{
    public static class StringUtility
    {
        /// <summary>
        /// Marker text that replaceSlashWPC puts in place of '/' and restoreSlashWPC turns back
        /// into '/'.
        /// </summary>
        public const string FILESYSTEM_SLASH_REPLACER = "$S$";

        /// <summary>
        /// Marker text used in the same way for '\'.
        /// </summary>
        public const string FILESYSTEM_BACKSLASH_REPLACER = "$BS$";


        /// <summary>
        /// Fills placeholders in three passes: "%s" and "%d" markers in order, then "#i" and "{i}"
        /// by index, then string.Format on what is left. For example, format("%s has #1 items",
        /// "box", 3) first gives "box has #1 items" and then "box has 3 items".
        /// </summary>
        public static string format(string message, params object[] args)
        {
            // Java-style "%s" and "%d" markers take the arguments in order.
            int next = 0;
            // next is captured by the lambda and advances on each match. Markers beyond the number
            // of arguments stay as they are, and arguments used here can still be reached by
            // index.
            message = System.Text.RegularExpressions.Regex.Replace(message, "%[sd]", m => next < args.Length ? ToString(args[next++]) : m.Value);
            for (int i=0; i< args.Length; i++)
            {
                // Both the "#i" and "{i}" placeholders are replaced with the text of argument i
                // before string.Format runs, so string.Format only sees braces that are left over.
                message = message.Replace("#" + i, StringUtility.ToString(args[i]));
                message = message.Replace("{"+i+"}", ToString(args[i]));
            }
            try
            {
                message = string.Format(message, args);
            }
            catch (FormatException)
            {
                // Literal braces remain as text; placeholders are already substituted above.
            }
            return message;
        }

        /// <summary>
        /// Renders null as "NULL", a DateTime through DateFormatter.toLocaleDateTime, and any other
        /// value with its own ToString.
        /// </summary>
        public static string ToString(object value)
        {
            if (value == null) return "NULL";

            string text = null;
            if (value is DateTime)
                text = DateFormatter.toLocaleDateTime((DateTime) value);
            else
                text = value.ToString();

            return text;
        }

        /// <summary>
        /// A matchStop of 0 means the input is split at every splitter.
        /// </summary>
        public static string[] splitText(string input, char splitter, bool trim, bool csv)
        {
            return splitText(input, splitter, trim, 0, csv);
        }

        /// <summary>
        /// Splits at every splitter, with no trimming and no CSV rejoining.
        /// </summary>
        public static string[] splitText(string input, char splitter)
        {
            return splitText(input, splitter, false, false);
        }

        public static string[] splitText(string input, char splitter, bool trim)
        {
            return splitText(input, splitter, trim, 0, false);
        }

        /// <summary>
        /// Returns null for null or empty input. Once matchStop splitters have been met (matchStop
        /// positive), the rest of the input is added untrimmed as the last piece:
        /// splitText("a,b,c", ',', false, 1, false) gives ["a", "b,c"]. A matchStop of 0 or less
        /// never stops, because matchCount is at least 1 when it is compared.
        /// </summary>
        public static string[] splitText(string input, char splitter, bool trim, int matchStop, bool csv)
        {
            if (input == null || input.Length == 0)
            {
                return null;
            }

            int matchCount = 0;
            IList<string> splitted = new List<string>();

            AStringBuilder current = new AStringBuilder();
            string currentSplitValue;

            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];

                if (c == splitter)
                {
                    matchCount++;

                    currentSplitValue = current.ToString();

                    if (trim)
                        currentSplitValue = currentSplitValue.Trim();

                    splitted.Add(currentSplitValue);

                    current = new AStringBuilder();

                    if (matchCount == matchStop)
                    {
                        splitted.Add(input.Substring(i + 1, input.Length - (i + 1)));
                        break;
                    }

                    continue;
                }

                current.Append(c);
            }

            // Unless matchStop was reached, the text after the last splitter is added, so "a,"
            // gives ["a", ""] and a string with no splitter gives one element.
            currentSplitValue = current.ToString();

            if (trim)
                currentSplitValue = currentSplitValue.Trim();

            // When the stop was reached, the rest was already added inside the loop, so the
            // trailing piece is not added again.
            if (matchStop <= 0 || matchCount < matchStop)
                splitted.Add(currentSplitValue);

            string[] result = splitted.ToArray();

            // CSV rejoining works on pieces that are already split and, if asked, trimmed.
            if (csv)
                result = rebuildCsvSplitValues(result, splitter);

            return result;
        }

        /// <summary>
        /// Joins back pieces cut inside a quoted field. Splitting a,"b,c",d on ',' gives [a] ["b]
        /// [c"] [d]. ["b] opens a group and [c"] closes it, so the result is [a] [b,c] [d]. A piece
        /// that both opens and closes alone loses one quote at each end.
        /// </summary>
        private static string[] rebuildCsvSplitValues(string[] values, char splitter)
        {
            if (values == null || values.Length == 0)
                return values;

            List<string> rebuilt = new List<string>();
            IList<string> temporary = new List<string>();

            bool headExtremeFound = false;
            bool tailExtremeFound = false;

            for (int i = 0; i < values.Length; i++)
            {
                string value = values[i];

                if (startWithCsvQuotes(value) && endWithCsvQuotes(value))
                {
                    value = removeBothHeadTailCharacters(value,1, 1);
                    rebuilt.Add(value);

                    headExtremeFound = false;
                    tailExtremeFound = false;

                    continue;
                }

                if (startWithCsvQuotes(value))
                {
                    // A second opening piece came before any closing one. The open group is put
                    // back with its quotes, and a new group starts here.
                    if (headExtremeFound)
                    {
                        rebuilt.AddRange(temporary);
                        temporary.Clear();
                        tailExtremeFound = false;
                    }
                    headExtremeFound = true;
                }
                else if (endWithCsvQuotes(value))
                {
                    tailExtremeFound = true;
                }

                if(headExtremeFound)
                {
                    temporary.Add(value);
                    if(tailExtremeFound)
                    {
                        AStringBuilder builder = new AStringBuilder();

                        IEnumerator<string> temporaryIterator = temporary.GetEnumerator();
                        // The first piece of a group loses its opening quote. Each later piece
                        // loses one trailing quote if it ends with one, and the pieces are joined
                        // with the splitter again.
                        temporaryIterator.MoveNext();
                        string current = temporaryIterator.Current;
                        current = removeHeadCharacters(current, 1);
                        builder.Append(current);

                        while(temporaryIterator.MoveNext())
                        {
                            current = temporaryIterator.Current;
                            if (current.EndsWith("\"",StringComparison.OrdinalIgnoreCase))
                            {
                                current = removeTailCharacters(current, 1);
                            }
                            builder.Append(splitter).Append(current);

                        }

                        rebuilt.Add(builder.ToString());

                        headExtremeFound = false;
                        tailExtremeFound = false;

                        temporary.Clear();
                    }
                }
                else
                {
                    rebuilt.Add(value);
                    tailExtremeFound = false;
                }
            }

            // A group still open at the end had no closing piece, so its pieces are kept as they
            // were, quotes included.
            if (headExtremeFound)
            {
                rebuilt.AddRange(temporary);
            }

            int arrayIndex = 0;

            string[] result = new string[rebuilt.Count];
            foreach (string value in rebuilt)
            {
                result[arrayIndex] = value;
                arrayIndex++;
            }

            return result;
        }

        /// <summary>
        /// An odd run of leading quotes counts as an opening quote and an even run does not: three
        /// quotes before "a" count, two do not. An empty string gives false.
        /// </summary>
        private static bool startWithCsvQuotes(string text)
        {
            int index = 0;
            int maxLength = text.Length;
            while(index<maxLength && text[index] == '\"')
            {
                index++;
            }
            return (index % 2) != 0;
        }

        /// <summary>
        /// Counts the run of quotes at the end the same way startWithCsvQuotes counts it at the
        /// start.
        /// </summary>
        private static bool endWithCsvQuotes(string text)
        {
            int index = 0;
            int maxLength = text.Length;
            while (index < maxLength && text[maxLength-index-1] == '\"')
            {
                index++;
            }
            return (index % 2) != 0;
        }

        /// <summary>
        /// Returns "" when characters is at least the text length, so removeHeadCharacters("ab", 3)
        /// gives "" and does not throw.
        /// </summary>
        public static string removeHeadCharacters(string text, int characters)
        {
            if (text == null)
                return null;

            if (text.Length <= characters)
                return "";

            return text.Substring(characters, text.Length - characters);
        }

        /// <summary>
        /// Same limits as removeHeadCharacters, cutting from the end: removeTailCharacters("abc",
        /// 1) gives "ab".
        /// </summary>
        public static string removeTailCharacters(string text, int characters)
        {
            if (text == null)
                return null;

            if (text.Length <= characters)
                return "";

            return text.Substring(0, text.Length - characters);
        }

        /// <summary>
        /// Both counts together must be less than the length, otherwise "" is returned:
        /// removeBothHeadTailCharacters("[x]", 1, 1) gives "x", and "[]" with the same counts gives
        /// "".
        /// </summary>
        public static string removeBothHeadTailCharacters(string text, int headCharacters, int tailCharacters)
        {
            if (text == null)
                return null;

            if (text.Length <= headCharacters + tailCharacters)
                return "";

            return text.Substring(headCharacters, text.Length - tailCharacters - headCharacters);
        }

        /// <summary>
        /// Takes the characters from startIndex up to, not including, endIndex, and clamps endIndex
        /// to the length: substring("hello", 1, 10) gives "ello". Returns null for null or empty
        /// text, when endIndex is not greater than startIndex, or when startIndex is at or past the
        /// end.
        /// </summary>
        public static string substring(string text, int startIndex, int endIndex)
        {
            string result = null;
            if (text != null && text.Length > 0 && endIndex > startIndex)
            {
                int length = text.Length;
                if (startIndex < length)
                {
                    if (endIndex > length)
                        endIndex = length;

                    result = text.Substring(startIndex, endIndex-startIndex);
                }
            }
            return result;
        }

        public static string formatCollection(IList collection, string separator)
        {
            return formatCollection(collection, "", separator, "");
        }

        /// <summary>
        /// A null or empty collection gives "", without the open or close text. Otherwise the items
        /// are joined with separator between open and close.
        /// </summary>
        public static string formatCollection(ICollection list, string open, string separator, string close)
        {
            AStringBuilder builder = new AStringBuilder();
            if(list != null && list.Count > 0)
            {
                builder.Append(open);
                IEnumerator iterator = list.GetEnumerator();
                // Handles a collection whose Count is positive but whose enumerator yields
                // nothing; the open text is then dropped as well.
                if (!iterator.MoveNext())
                    return "";

                object item = iterator.Current;
                builder.Append(item);
                while (iterator.MoveNext())
                {
                    item = iterator.Current;
                    builder.Append(separator).Append(item);
                }
                builder.Append(close);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Two lowercase hex digits, zero padded: 10 gives "0a".
        /// </summary>
        public static string formatHexByte(byte byteValue)
        {
            return String.Format("{0:x2}", byteValue);
        }

        public static string formatHexByteArray(byte[] bytes, string separator, bool usePrefix)
        {
            return formatHexByteArray(bytes, 0, bytes.Length, separator, usePrefix);
        }

        public static string formatHexByteArray(sbyte[] bytes, string separator, bool usePrefix)
        {
            // The cast through Array reinterprets the same signed array as bytes, so -1 prints as
            // "ff".
            return formatHexByteArray((byte[])(Array)bytes, separator, usePrefix);
        }

        /// <summary>
        /// Writes the bytes from offset up to offset + len, stopping at the end of the array. With
        /// usePrefix and an empty separator only the first byte gets "0x": {0x01, 0xab} gives
        /// "0x01ab", and separator ":" gives "0x01:0xab". A null or empty array gives "".
        /// </summary>
        public static string formatHexByteArray(byte[] bytes, int offset, int len, string separator, bool usePrefix)
        {
            AStringBuilder builder = new AStringBuilder();

            if (bytes != null && bytes.Length > 0)
            {
                string prefix = "";
                if (usePrefix)
                    prefix = "0x";

                int i = offset;

                builder.Append(prefix).Append(formatHexByte(bytes[i++]));

                if (usePrefix && separator.Length == 0)
                    prefix = "";

                // From here on, len is an end index, not a count.
                len = Math.Min(bytes.Length, len + offset);
                for (i = offset + 1; i < len; i++)
                {
                    builder.Append(separator);
                    builder.Append(prefix).Append(formatHexByte(bytes[i]));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Splits by each character of splitters in turn and trims every piece. splitAll("a,b;c",
        /// ",;", true) gives "a" and "b;c" after the ',' round, then a, b and c after the ';'
        /// round. Results are kept in hash sets, so duplicate pieces collapse and the order of the
        /// returned array does not follow the input.
        /// </summary>
        public static string[] splitAll(string text, string splitters, bool trim)
        {
            if (text == null || text.Length == 0 || splitters == null || splitters.Length == 0)
            {
                return null;
            }

            var processor = new HashSet<string>();
            processor.Add(text);
            var accumulated = new HashSet<string>();

            for (int i = 0;i< splitters.Length;i++)
            {
                // Before the first splitter, accumulated is empty and processor holds only the
                // original text. Later rounds replace it with the previous round's pieces.
                if (i > 0)
                    processor = new HashSet<string>(accumulated);
                // processor already holds its own copy, so clearing accumulated for this round
                // does not empty it.
                accumulated.Clear();

                char splitter = splitters[i];
                var iterator = processor.GetEnumerator();
                while (iterator.MoveNext())
                {
                    // An empty piece from an earlier round gives null here and is dropped. Empty
                    // pieces from the last round stay in the result.
                    var textSplits = splitText(iterator.Current, splitter, true);
                    if (textSplits != null)
                        CollectionUtility.addRange(accumulated, textSplits);
                }
            }

            return accumulated.ToArray();
        }

        /// <summary>
        /// Replaces each of \ / : ? * " &lt; &gt; | with '_': "a/b:c" gives "a_b_c".
        /// </summary>
        public static string ensureFilename(string name)
        {
            if (name == null)
                return null;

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

        /// <summary>
        /// Extension method. Backslashes are replaced before slashes, and restoreSlashWPC turns
        /// both markers back.
        /// </summary>
        public static string replaceSlashWPC(this string text)
        {
            if (text == null)
                return text;

            text = text.Replace("\\", FILESYSTEM_BACKSLASH_REPLACER);
            text = text.Replace("/", FILESYSTEM_SLASH_REPLACER);
            return text;
        }

        /// <summary>
        /// Works like replaceSlashWPC, except that two slashes in a row come back as one '/':
        /// "a//b" gives "a/b", while "a/b" gives "a$S$b".
        /// </summary>
        public static string replaceSlashPointNameWPC(string text)
        {
            if (text == null)
                return text;

            text = text.Replace("\\", FILESYSTEM_BACKSLASH_REPLACER);
            text = text.Replace("/", FILESYSTEM_SLASH_REPLACER);
            string fileSystemDots = FILESYSTEM_SLASH_REPLACER + FILESYSTEM_SLASH_REPLACER;
            text = text.Replace(fileSystemDots, "/");
            return text;
        }

        /// <summary>
        /// Replaces the backslash marker first, then the slash marker.
        /// </summary>
        public static string restoreSlashWPC(string text)
        {
            if (text == null)
                return text;

            text = text.Replace(FILESYSTEM_BACKSLASH_REPLACER, "\\");
            text = text.Replace(FILESYSTEM_SLASH_REPLACER, "/");
            return text;
        }

        /// <summary>
        /// Returns the four parts only when the address has exactly four dot-separated pieces,
        /// otherwise null. Each piece goes through MathUtil.parseInteger, and no range check is
        /// made here.
        /// </summary>
        public static int[] splitIPAddress(string address)
        {
            int[] parts = null;
            if (address != null)
            {
                string[] splitted = address.Split('.');
                if (splitted != null && splitted.Length == 4)
                {
                    parts = new int[4];
                    for(int i=0;i< splitted.Length; i++)
                    {
                        parts[i] = MathUtil.parseInteger(splitted[i]).Value;
                    }
                }
            }
            return parts;
        }

        public static string joinIPAddress(int? part1, int? part2, int? part3, int? part4)
        {
            string ip = null;

            if (part1.HasValue && part2.HasValue && part3.HasValue && part4.HasValue)
            {
                ip = string.Format("{0}.{1}.{2}.{3}", part1, part2, part3, part4);
            }
            return ip;
        }

        public static string getListObject<T>(ICollection<T> list, string separator)
        {
          return getListObject(list, "", separator, "");
        }

        /// <summary>
        /// A null or empty list gives "". Otherwise each item is turned into text with ToString and
        /// joined: [1, 2] with "[", ", ", "]" gives "[1, 2]".
        /// </summary>
        public static string getListObject<T>(ICollection<T> list, string open, string separator, string close)
        {
            StringBuilder builder = new StringBuilder();
            if (list != null && list.Count > 0)
            {
                builder.Append(string.Concat(open, string.Join(separator, list.ToList().Select(i => i.ToString()).ToArray()), close));
            }
            return builder.ToString();
        }
    }
}
