/*
 * Reads a text file of key=value lines, either from a path opened through PCLStorage or from a
 * caller's stream, into a sorted string map, and answers typed lookups against that map: strings,
 * lists, numbers, booleans, measures, percentages, durations, dates, intervals and directories.
 * Until execute has loaded something, every typed getter falls back to its default, because the
 * constructor starts with an empty map. All lookups funnel through getValue, which builds the full
 * key from the prefix stack and keyInstance via getKeyName, trims the stored text and expands
 * ${name} placeholders from the alias map. save writes the map back using the escaping in the
 * nested SunProperties class, and load with loadConvert reverses that escaping. Reads and writes
 * of the map lock on the properties object; the alias map and the line map each have their own
 * lock.
 */
using System;
using PCLStorage;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Linq;



namespace TorneLor.propertie
{
    using TorneLor.io;
    using TorneLor.matcher;
    using TorneLor.domain;
    using TorneLor.utility;



    /// <summary>
    /// The class <seealso cref="FileProperties"/> represents the management of file
    /// properties.
    /// </summary>
    public class FileProperties
    {
        /// <summary>
        /// The constant <seealso cref="#TIM_SMSC"/> indicates the SMS Center of TIM operator.
        /// </summary>
        public const string TIM_SMSC = "+393359609600";

        /// <summary>
        /// The constant <seealso cref="#WIND_SMSC"/> indicates the SMS Center of WIND
        /// operator.
        /// </summary>
        public const string WIND_SMSC = "+393205858500";

        /// <summary>
        /// The constant <seealso cref="#OMNITEL_SMSC"/> indicates the SMS Center of
        /// OMNITEL operator.
        /// </summary>
        public const string OMNITEL_SMSC = "+393492000200";

        /// <summary>
        /// The constant <seealso cref="#MOVISTAR_SMSC"/> indicates the SMS Center of
        /// MOVISTAR operator.
        /// </summary>
        public const string MOVISTAR_SMSC = "+34609090909";

        /// <summary>
        /// The constant <seealso cref="#TELCEL_SMSC"/> indicates the SMS Center of TELCEL
        /// operator.
        /// </summary>
        public const string TELCEL_SMSC = "+524700001410";

        /// <summary>
        /// Set by execute to whether the last load produced at least one entry; exist() only
        /// reports it.
        /// </summary>
        protected internal bool exists;
        /// <summary>
        /// Passed as the format argument to getKeyName by existKey and getValue, so it fills a %s
        /// placeholder in looked-up keys; putKey does not pass it.
        /// </summary>
        private string keyInstance;
        /// <summary>
        /// getKeyName concatenates these prefixes in Stack enumeration order, most recently pushed
        /// first. Example: push "a." then "b.", look up "x", and the full key becomes "b.a.x".
        /// </summary>
        private readonly Stack<string> listKeyPrefixes = new Stack<string>();
        /// <summary>
        /// Maps a key or comment text to its TextLine record; only the put*Line methods and
        /// getTextLine touch it, and save writes from properties alone.
        /// </summary>
        private readonly SortedMap<string, TextLine> MAP_LINES = new SortedMap<string, TextLine>();
        /// <summary>
        /// Loaded entries, kept in key order; execute replaces the whole object rather than filling
        /// it.
        /// </summary>
        protected internal SortedMap<string, string> properties;

        /// <summary>
        /// Alias name to replacement text, used by getValue to expand ${name} placeholders inside
        /// values and defaults.
        /// </summary>
        private readonly GalviNia.utility.HashMap<string, string> mapAliases = new GalviNia.utility.HashMap<string, string>();

        /// <summary>
        /// Path handed to PCLStorage FileSystem.Current.GetFileFromPathAsync both when loading in
        /// execute and when save opens the output stream.
        /// </summary>
        protected internal string resource;


        /// <summary>
        /// Only stores the path; nothing is read here, so getters return their defaults until
        /// execute is called.
        /// </summary>
        public FileProperties(string resource, bool autoChange)
        {
            this.properties = new SortedMap<string, string>();
            this.resource = resource;
        }


        #region ----getter----setter----
        /// <summary>
        /// Returns a new sorted set, so callers can change it without touching the map; keys come
        /// back exactly as stored, with prefixes included.
        /// </summary>
        public virtual ISet<string> Keys
        {
            get
            {
                ISet<string> set = new SortedSet<string>();
                if (properties == null || properties.Count == 0)
                {
                    // An empty or missing map gives an empty set rather than null.
                    return set;
                }
                lock (properties)
                {
                    // Null keys are filtered out because a SortedSet of strings cannot order them
                    // against other keys.
                    foreach (KeyValuePair<string, string> property in properties.Where(property => property.Key != null))
                    {
                        set.Add(property.Key);
                    }
                } // fine del synchronized
                return set;
            }
        }

        public virtual AFile FilePropertiesFile
        {
            get
            {
                AFile file = null;
                if (resource != null)
                {
                    file = null;
                }
                return file;
            }
        }

        /// <summary>
        /// Opens the resource for reading and writing on each access and empties it, so the content
        /// written next replaces the whole file. Returns null when no resource is set.
        /// </summary>
        protected internal virtual Stream FilePropertiesFileOutputStream
        {
            get
            {
                if (resource != null)
                {
                    // Result blocks the calling thread on both async calls; a missing file or open
                    // failure surfaces here as an exception, which save catches.
                    Stream stream = FileSystem.Current.GetFileFromPathAsync(resource).Result.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result;
                    // Truncating first means a shorter new content cannot leave the tail of the
                    // old file behind.
                    stream.SetLength(0);
                    return stream;
                }
                return null;
            }
        }

        /// <summary>
        /// Changing this changes which entries every later getValue and existKey call reads, since
        /// it is applied to every key they build.
        /// </summary>
        public virtual string KeyInstance
        {
            set
            {
                this.keyInstance = value;
            }
            get
            {
                return this.keyInstance;
            }
        }

        /// <summary>
        /// The getter hands back a copy made under the lock, so iterating it never races with the
        /// setter.
        /// </summary>
        public virtual SortedMap<string, string> MapAliases
        {
            get
            {
                SortedMap<string, string> map = new SortedMap<string, string>();
                lock (mapAliases)
                {
                    foreach (KeyValuePair<string, string> entry in mapAliases)
                    {
                        map.Add(entry);
                    }
                } // fine del synchronized
                return map;
            }
            set
            {
                lock (mapAliases)
                {
                    // The setter replaces all aliases; a null or empty map simply clears them.
                    mapAliases.Clear();
                    if (value != null && value.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> entry in value)
                        {
                            mapAliases.Add(entry);
                        }
                    }
                } // fine del synchronized
            }
        }
        #endregion

        /// <summary>
        /// Returns keys matching pattern through StringMatcher.match, or every key when pattern is
        /// null or blank. Keys are matched as stored, with no prefixes or keyInstance added.
        /// </summary>
        public virtual ICollection<string> getKeys(string pattern)
        {
            ICollection<string> list = new SortedSet<string>();
            lock (properties)
            {
                if (properties != null && properties.Count != 0)
                {
                    StringMatcher matcher = null;
                    if (pattern != null && pattern.Trim().Length > 0)
                    {
                        matcher = new StringMatcher(pattern);
                    }

                    foreach (object key in properties.Keys)
                    {
                        // Keys are converted with ToString before matching and are added to a
                        // sorted set, so the result is ordered and free of duplicates.
                        string keyValue = key.ToString();
                        if (matcher == null || matcher.match(keyValue, true))
                        {
                            list.Add(keyValue);
                        }
                    }
                }
            } // fine del synchronized
            return list;
        }

        public virtual bool exist()
        {
            return exists;
        }

        /// <summary>
        /// Builds the full key the same way getValue does, with prefixes and keyInstance, so it
        /// answers whether getValue would find a stored entry. Always false while the map is empty.
        /// </summary>
        public virtual bool existKey(string key)
        {
            bool exist = false;
            lock (properties)
            {
                if (properties != null && properties.Count != 0)
                {
                    // Passing keyInstance here keeps existKey consistent with the lookups in
                    // getValue.
                    key = getKeyName(key, keyInstance);
                    exist = properties.ContainsKey(key);
                }
            } // fine del synchronized
            return exist;
        }

        /// <summary>
        /// Prefixes are joined to keys with nothing in between, so any separator such as a dot must
        /// be part of the prefix itself; getKeyName later folds a doubled dot into one.
        /// </summary>
        public virtual void pushKeyPrefix(object prefix,params object[] arguments)
        {
            if (arguments.Length > 0)
            {
                // Only formatted when arguments are given; otherwise the prefix text is pushed
                // exactly as passed.
                prefix = StringUtility.format(prefix.ToString(), arguments);
            }
            listKeyPrefixes.Push(prefix.ToString());
        }

        /// <summary>
        /// Returns null instead of throwing when the stack is empty, so unbalanced pops are
        /// harmless.
        /// </summary>
        public virtual string popKeyPrefix()
        {
            string prefix = null;
            if (listKeyPrefixes.Count > 0)
            {
                prefix = listKeyPrefixes.Pop();
            }
            return prefix;
        }

        public virtual bool hasKeyPrefixes()
        {
            return listKeyPrefixes.Count > 0;
        }

        public override string ToString()
        {
            string text = "[]";
            lock (properties)
            {
                // Text comes from the map's own ToString, taken under the lock.
                text = properties.ToString();
            } // fine del synchronized
            return text;
        }

        /// <summary>
        /// Stores a value under the prefixed key. A null or empty key is ignored, a null value is
        /// stored as an empty string, and booleans become "true" or "false".
        /// </summary>
        public virtual void putKey(string key, object value)
        {
            if (key == null || key.Length == 0)
            {
                return;
            }
            lock (properties)
            {
                // A boxed bool matches bool? here, so every boolean value goes through the
                // explicit conversion.
                if (value != null && value is bool?)
                {
                    // Lower-case text is used instead of bool.ToString, which gives "True";
                    // getBooleanKey reads "true" back without regard to case either way.
                    value = (bool) value ? "true" : "false";
                }
                // No parameters are passed, so a %s placeholder in the key is filled with an empty
                // string by getKeyName and keyInstance never applies to writes.
                key = getKeyName(key);
                properties.Add(key, value == null ? "" : value.ToString());
            } // fine del synchronized
        }

        /// <summary>
        /// Records the line number for a key; a later call for the same key overwrites the earlier
        /// record.
        /// </summary>
        protected internal virtual void putLine(string key, int lineNumber)
        {
            TextLine text = new TextLine(lineNumber);
            lock (MAP_LINES)
            {
                MAP_LINES[key] = text;
            }
        }

        /// <summary>
        /// The comment text itself is the map key, so identical comment lines share one record and
        /// the last line number recorded wins.
        /// </summary>
        protected internal virtual void putCommentLine(string comment, int lineNumber)
        {
            TextLine text = new TextLine(lineNumber);
            text.LineText = comment;
            lock (MAP_LINES)
            {
                MAP_LINES[comment] = text;
            }
        }

        /// <summary>
        /// Appends a new line whose number equals the current record count; with three records
        /// already stored, the new line gets number 3. Null or empty keys are ignored.
        /// </summary>
        protected internal virtual void putNewLine(string key, string text)
        {
            if (key == null || key.Length == 0)
            {
                return;
            }
            lock (MAP_LINES)
            {
                TextLine line = new TextLine(MAP_LINES.Count);
                line.LineText = text;
                MAP_LINES[key] = line;
            }
        }

        /// <summary>
        /// Looks up the record stored by putLine, putCommentLine or putNewLine under the same key.
        /// </summary>
        protected internal virtual TextLine getTextLine(string key)
        {
            TextLine text = null;
            lock (MAP_LINES)
            {
                text = MAP_LINES[key];
            }
            return text;
        }

        /// <summary>
        /// Writes every entry back to the resource and reports success. Any failure, including a
        /// null stream when no resource is set, is caught and gives false.
        /// </summary>
        public virtual bool save()
        {
            bool ok = false;
            lock (properties)
            {
                try
                {
                    // The StreamWriter created in store disposes this stream when it is done, so
                    // the file is closed after each save.
                    SunProperties.store(FilePropertiesFileOutputStream, "GalviNia!", properties);
                    ok = true;
                }
                catch (Exception)
                {
                    ok = false;
                }
            } // fine del synchronized
            return ok;
        }

        /// <summary>
        /// Loads from the resource path, since passing a null stream makes execute(Stream) fall
        /// through to resource.
        /// </summary>
        public virtual bool execute()
        {
            return execute((Stream) null);
        }

        /// <summary>
        /// Records a source line number and optional text for a key; CompareTo orders records by
        /// line number alone.
        /// </summary>
        protected internal class TextLine : IComparable<TextLine>
        {
            internal int lineNumber;
            internal string lineText;

            public TextLine(int lineNumber)
            {
                this.lineNumber = lineNumber;
            }

            public virtual int LineNumber
            {
                get
                {
                    return lineNumber;
                }
                set
                {
                    this.lineNumber = value;
                }
            }


            public virtual string LineText
            {
                get
                {
                    return lineText;
                }
                set
                {
                    this.lineText = value;
                }
            }


            /// <summary>
            /// Returns 1 when this line comes after compare, -1 when before, 0 when the numbers are
            /// equal; a null argument sorts before any record.
            /// </summary>
            public virtual int CompareTo(TextLine compare)
            {
                if (compare == null)
                {
                    return 1;
                }
                int compareInt = 0;
                if (compare.LineNumber < this.lineNumber)
                {
                    compareInt = 1;
                }
                else if (compare.LineNumber > this.lineNumber)
                {
                    compareInt = -1;
                }
                return compareInt;
            }

            /// <summary>
            /// Adds shift to the line number; a negative shift moves the line up.
            /// </summary>
            public virtual void shiftLineNumber(int shift)
            {
                lineNumber += shift;
            }

            public override string ToString()
            {
                // Records made by putLine carry no text, so this returns null for them.
                return lineText;
            }
        }

        /// <summary>
        /// "properties" take the text in "classic" format with simple "name =
        /// value" pairs.
        /// <para>
        /// Excerpt from "src\classes\build\share\classes\java\util\ Properties.java"
        /// provided by Oracle JDK 1.6 source code
        /// </para>
        /// <para>
        /// Excerpt from "src\share\classes\java\util\Properties.java" provided by
        /// Oracle JDK 1.7 source code
        /// </para>
        /// </summary>
        private class SunProperties
        {
            /// <summary>
            /// Upper-case hex table used by toHex, so escapes come out as digits 0-9 and letters
            /// A-F.
            /// </summary>
            internal static readonly char[] hexDigit = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

            /// <summary>
            /// Writes the map as ISO-8859-1 text. Nothing is written, and the stream is left
            /// untouched, when map is null.
            /// </summary>
            internal static void store(Stream output, string comments, SortedMap<string, string> map)
            {
                if (map != null)
                {
                    // The using disposes the writer, and with it the underlying stream, once
                    // writing ends.
                    using (StreamWriter writer = new StreamWriter(output, Encoding.GetEncoding("ISO-8859-1")))
                    {
                        // escUnicode is true, so saveConvert writes every character outside
                        // printable ASCII as a backslash-u escape that the single-byte encoding
                        // can carry.
                        store0(writer, comments, true, map);
                    }
                }
            }

            /// <summary>
            /// Output order is the comment block, one timestamp comment line, then one key=value
            /// line per entry in key order, each ended by a newline.
            /// </summary>
            internal static void store0(StreamWriter writer, string comments, bool escUnicode, SortedMap<string, string> sort)
            {
                if (comments != null)
                {
                    writeComments(writer, comments);
                }
                // The timestamp uses DateTime.Now in the current culture's format; it starts with
                // '#', so load skips it.
                writer.Write("#" + DateTime.Now + "\n");

                // Locking the map keeps entries from changing while they are enumerated and
                // written.
                lock (sort)
                {
                    System.Collections.IEnumerator enumeratorKey = sort.Keys.GetEnumerator();
                    while (enumeratorKey.MoveNext())
                    {
                        string key = enumeratorKey.Current.ToString();
                        string val = sort[key];
                        // Keys escape every space while values escape only a leading one, because
                        // load ends a key at the first unescaped space.
                        key = saveConvert(key, true, escUnicode);
                        val = saveConvert(val, false, escUnicode);
                        writer.Write(key + "=" + val);
                        writer.Write("\n");
                    }
                }
                writer.Flush();
            }

            /// <summary>
            /// Writes comments as comment lines: characters above 0xFF become four-digit hex
            /// escapes, and each line break starts a new line that begins with '#'. Example: "a"
            /// newline "b" is written as "#a", "#b" and one extra empty line.
            /// </summary>
            internal static void writeComments(StreamWriter bw, string comments)
            {
                bw.Write("#");
                int len = comments.Length;
                int current = 0;
                int last = 0;
                char[] uu = new char[6];
                uu[0] = '\\';
                uu[1] = 'u';
                while (current < len)
                {
                    char c = comments[current];
                    // Latin-1 characters up to 0xFF pass through unescaped, since the ISO-8859-1
                    // writer can encode them.
                    if (c > '\u00ff' || c == '\n' || c == '\r')
                    {
                        if (last != current)
                        {
                            // Plain text between special characters is written in one Substring
                            // call instead of character by character.
                            bw.Write(comments.Substring(last, current - last));
                        }
                        if (c > '\u00ff')
                        {
                            // Writes four nibbles, highest first; character 0x20AC becomes the
                            // escape with digits 2, 0, A, C.
                            uu[2] = toHex((c >> 12) & 0xf);
                            uu[3] = toHex((c >> 8) & 0xf);
                            uu[4] = toHex((c >> 4) & 0xf);
                            uu[5] = toHex(c & 0xf);
                            bw.Write(new string(uu));
                        }
                        else
                        {
                            bw.Write("\n");
                            // A carriage return followed by a line feed counts as a single break,
                            // so only one newline is written for the pair.
                            if (c == '\r' && current != len - 1 && comments[current + 1] == '\n')
                            {
                                current++;
                            }
                            // The '#' is skipped when the next line already starts with '#' or
                            // '!', so no doubled marker appears; a break at the very end still
                            // gets one, leaving an empty comment line.
                            if (current == len - 1 || (comments[current + 1] != '#' && comments[current + 1] != '!'))
                            {
                                bw.Write("#");
                            }
                        }
                        // Moves the start of the next plain run past the character just handled.
                        last = current + 1;
                    }
                    current++;
                }
                if (last != current)
                {
                    // Flushes any trailing plain text and ends its line; the final newline adds
                    // one empty line after the comment block.
                    bw.Write(comments.Substring(last, current - last) + "\n");
                }
                bw.Write("\n");
            }

            internal static char toHex(int nibble)
            {
                // Masking to four bits keeps the index inside the sixteen-entry table whatever is
                // passed.
                return hexDigit[(nibble & 0xF)];
            }

            /// <summary>
            /// Escapes one key or value so that load reads back the same text: backslash, tab,
            /// newline, carriage return, form feed, separators and comment characters, leading
            /// spaces, and when escapeUnicode is set any character outside printable ASCII.
            /// </summary>
            internal static string saveConvert(string theString, bool escapeSpace, bool escapeUnicode)
            {
                int len = theString.Length;
                // Doubling the length is the capacity estimate; a string longer than about 1.07
                // billion characters overflows to a negative number, which is clamped to
                // int.MaxValue.
                int bufLen = len * 2;
                if (bufLen < 0)
                {
                    bufLen = int.MaxValue;
                }
                AStringBuilder outBuffer = new AStringBuilder(bufLen);

                for (int x = 0; x < len; x++)
                {
                    char aChar = theString[x];
                    // Handle common case first, selecting largest block that
                    // avoids the specials below
                    if ((aChar > 61) && (aChar < 127))
                    {
                        if (aChar == '\\')
                        {
                            outBuffer.Append('\\');
                            outBuffer.Append('\\');
                            continue;
                        }
                        else
                        {
                            outBuffer.Append(aChar);
                            continue;
                        }
                    }
                    switch (aChar)
                    {
                        case ' ':
                            // A space is escaped when it is the first character or when
                            // escapeSpace is set; a value " x" becomes backslash-space then "x",
                            // which stops load from trimming the space away.
                            if (x == 0 || escapeSpace)
                            {
                                outBuffer.Append('\\');
                            }
                            outBuffer.Append(' ');
                            break;
                        case '\t':
                            // Control characters are written as two-character escapes so each
                            // entry stays on one physical line.
                            outBuffer.Append('\\');
                            outBuffer.Append('t');
                            break;
                        case '\n':
                            outBuffer.Append('\\');
                            outBuffer.Append('n');
                            break;
                        case '\r':
                            outBuffer.Append('\\');
                            outBuffer.Append('r');
                            break;
                        case '\f':
                            outBuffer.Append('\\');
                            outBuffer.Append('f');
                            break;
                        // Escaping these keeps load from treating '=' or ':' as the end of the key
                        // and a leading '#' as a comment.
                        case '=': // Fall through
                        case ':': // Fall through
                        case '#': // Fall through
                        case '!':
                            outBuffer.Append('\\');
                            outBuffer.Append(aChar);
                            break;
                        default:
                            // Remaining control characters and anything above '~' become a
                            // backslash-u escape with four upper-case hex digits, e.g. 0xE9
                            // becomes digits 0, 0, E, 9; with escapeUnicode false they are copied
                            // unchanged.
                            if (((aChar < 0x0020) || (aChar > 0x007e)) & escapeUnicode)
                            {
                                outBuffer.Append('\\');
                                outBuffer.Append('u');
                                outBuffer.Append(toHex((aChar >> 12) & 0xF));
                                outBuffer.Append(toHex((aChar >> 8) & 0xF));
                                outBuffer.Append(toHex((aChar >> 4) & 0xF));
                                outBuffer.Append(toHex(aChar & 0xF));
                            }
                            else
                            {
                                outBuffer.Append(aChar);
                            }
                            break;
                    }
                }
                return outBuffer.ToString();
            }
        }

        /// <summary>
        /// Parses key=value lines into a new sorted map. Each physical line is one entry: lines
        /// that are empty or start with '#' are skipped, and a trailing backslash does not join the
        /// next line.
        /// </summary>
        public static SortedMap<string, string> load(StreamReader inStream)
        {
            SortedMap<string, string> fileproperty = new SortedMap<string, string>();
            // Scratch buffer shared by both loadConvert calls; a longer segment makes loadConvert
            // allocate its own larger array for that call only.
            char[] convtBuf = new char[1024];
            int limit;
            int keyLen;
            int valueStart;

            string line;
            while((line = inStream.ReadLine()) != null){
                limit = line.Length;

                char c = '0';
                keyLen = 0;
                // Starting valueStart at the line end means a line with only a key, like "flag",
                // yields an empty value.
                valueStart = limit;
                bool hasSep = false;

                bool precedingBackslash = false;

                // Only a '#' in the first column marks a comment; leading spaces are not trimmed
                // first.
                if (!line.StartsWith("#") && limit != 0)
                {
                    while (keyLen < limit)
                    {
                        c = line[keyLen];
                        //need check if escaped.
                        if ((c == '=' || c == ':') && !precedingBackslash)
                        {
                            valueStart = keyLen + 1;
                            hasSep = true;
                            break;
                        }
                        else if ((c == ' ' || c == '\t' || c == '\f') && !precedingBackslash)
                        {
                            // Whitespace ends the key without setting hasSep, so the next loop may
                            // still consume one following '=' or ':'.
                            valueStart = keyLen + 1;
                            break;
                        }
                        if (c == '\\')
                        {
                            // Toggling makes two backslashes cancel: in "a" backslash "=b" the '='
                            // stays in the key, while with two backslashes before it the '='
                            // separates key and value.
                            precedingBackslash = !precedingBackslash;
                        }
                        else
                        {
                            precedingBackslash = false;
                        }
                        keyLen++;
                    }



                    while (valueStart < limit)
                    {
                        c = line[valueStart];
                        if (c != ' ' && c != '\t' && c != '\f')
                        {
                            // Only the first separator after the key is consumed; "a==b" gives key
                            // "a" and value "=b".
                            if (!hasSep && (c == '=' || c == ':'))
                            {
                                hasSep = true;
                            }
                            else
                            {
                                break;
                            }
                        }
                        valueStart++;
                    }

                    // Both segments are decoded through loadConvert, so escapes in keys and values
                    // are undone the same way.
                    string key = loadConvert(line.ToCharArray(), 0, keyLen, convtBuf);
                    string value = loadConvert(line.ToCharArray(), valueStart, limit - valueStart, convtBuf);
                    try
                    {
                        // Any exception from Add is discarded and reading continues with the next
                        // line.
                        fileproperty.Add(key, value);
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            return fileproperty;
        }

        public static string loadConvert(char[] @in, int off, int len, char[] convtBuf)
        {
            if (convtBuf.Length < len)
            {
                // The replacement buffer is twice the segment length, clamped to int.MaxValue if
                // the doubling overflows.
                int newLen = len * 2;
                if (newLen < 0)
                {
                    newLen = int.MaxValue;
                }
                convtBuf = new char[newLen];
            }
            char aChar;
            char[] chars = convtBuf;
            int outLen = 0;
            int end = off + len;

            while (off < end)
            {
                aChar = @in[off++];
                // A backslash that is the last character of the segment has nothing to escape and
                // is copied as a literal backslash.
                if (aChar == '\\' && off < end)
                {
                    aChar = @in[off++];
                    if (aChar == 'u')
                    {
                        // Read the xxxx
                        int value = 0;
                        // Exactly four hex digits are read; any other character throws the
                        // Malformed exception, which leaves load and is caught by execute.
                        for (int i = 0; i < 4; i++)
                        {
                            aChar = @in[off++];
                            switch (aChar)
                            {
                                case '0':
                                case '1':
                                case '2':
                                case '3':
                                case '4':
                                case '5':
                                case '6':
                                case '7':
                                case '8':
                                case '9':
                                    // Each digit shifts the value left by four bits. Example
                                    // digits 0, 0, E, 9: 0, then 0, then 14, then 14 times 16 plus
                                    // 9 gives 233.
                                    value = (value << 4) + aChar - 48;
                                    break;
                                case 'a':
                                case 'b':
                                case 'c':
                                case 'd':
                                case 'e':
                                case 'f':
                                    value = (value << 4) + 10 + aChar - 97;
                                    break;
                                case 'A':
                                case 'B':
                                case 'C':
                                case 'D':
                                case 'E':
                                case 'F':
                                    value = (value << 4) + 10 + aChar - 65;
                                    break;

                                default:
                                    throw new Exception("Malformed \\uxxxx encoding.");
                            }
                        }
                        chars[outLen++] = (char)value;
                    }
                    else
                    {
                        // Only t, r, n and f become control characters; any other escaped
                        // character, such as '=', ':', a space or a backslash, stands for itself.
                        if (aChar == 't')
                        {
                            aChar = '\t';
                        }
                        else if (aChar == 'r')
                        {
                            aChar = '\r';
                        }
                        else if (aChar == 'n')
                        {
                            aChar = '\n';
                        }
                        else if (aChar == 'f')
                        {
                            aChar = '\u000C';
                        }
                        chars[outLen++] = aChar;
                    }
                }
                else
                {
                    chars[outLen++] = aChar;
                }
            }
            return new string(chars, 0, outLen);
        }

        /// <summary>
        /// Reloads the map from the given stream, or from resource when stream is null, and returns
        /// true only when at least one entry was read; exists is set to the same result.
        /// </summary>
        protected internal virtual bool execute(Stream stream)
        {
            bool exec = false;
            lock (properties)
            {
                try
                {
                    // Clearing first means a failed load leaves an empty map, so later lookups
                    // return defaults instead of stale values.
                    properties.Clear();
                    if (stream != null)
                    {
                        // The caller's stream is read here but not disposed; the caller keeps
                        // ownership of it.
                        StreamReader sReader = new StreamReader(stream);
                        properties = FileProperties.load(sReader);
                    }
                    else if (resource != null)
                    {
                        // The file is opened read-write through PCLStorage, blocking on both async
                        // calls, and the using closes it after loading.
                        using (StreamReader sr = new StreamReader(FileSystem.Current.GetFileFromPathAsync(resource).Result.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result)) 
                        {
                            properties = load(sr);
                        } 
                    }
                    // A file that loads but holds no entries counts as a failure here.
                    exec = properties != null && properties.Count != 0;

                }
                catch (Exception)
                {
                    exec = false;
                }
            }
            this.exists = exec;
            return exec;
        }

        /// <summary>
        /// Returns the trimmed, alias-expanded value, or defaultvalue when the key is missing.
        /// </summary>
        public virtual string getStringKey(string key, string defaultvalue)
        {
            return getValue(key, defaultvalue);
        }

        public virtual string getStringKey(string key)
        {
            // The marker "#key??#" makes a missing key show up in the returned text; for a missing
            // key "port" the result is "#port??#".
            string defaultKey = "#" + key + "??#";
            return getStringKey(key, defaultKey);
        }

        /// <summary>
        /// Returns null, not an empty list, when the value is missing or has no items.
        /// </summary>
        public virtual IList<string> getStringListKey(string key)
        {
            IList<string> strList = null;
            string[] strAr = getStringArrayKey(key);
            if (strAr != null && strAr.Length > 0)
            {
                strList = new List<string>(strAr);
            }
            return strList;
        }

        public virtual string[] getStringArrayKey(string key)
        {
            // An empty-string default means a missing key yields null here rather than the
            // "#key??#" marker.
            string text = getStringKey(key, "");
            string[] strAr = null;
            if (text != null && text.Length > 0)
            {
                // The text is split using the pattern "[,;]"; when Split returns null, the whole
                // text becomes the single item.
                strAr = StringHelperClass.Split(text, "[,;]", true);
                if (strAr == null)
                {
                    strAr = new string[] {text};
                }
                for (int i = 0; i < strAr.Length; i++)
                {
                    // Items are trimmed so spacing around separators does not reach the numeric or
                    // matching code.
                    strAr[i] = strAr[i].Trim();
                }
            }
            return strAr;
        }

        /// <summary>
        /// Items that fail int.Parse stay null at their position, so the array keeps one slot per
        /// item; "1,x,3" gives 1, null, 3.
        /// </summary>
        public virtual int?[] getIntegerArrayKey(string key)
        {
            int?[] intAr = null;
            string[] strAr = getStringArrayKey(key);
            if (strAr != null && strAr.Length > 0)
            {
                intAr = new int?[strAr.Length];
                for (int i = 0; i < strAr.Length; i++)
                {
                    string val = strAr[i];
                    try
                    {
                        int newVal = int.Parse(val);
                        intAr[i] = newVal;
                    }
                    catch (Exception)
                    {
                        //nothing
                    }
                }
            }
            return intAr;
        }

        /// <summary>
        /// True when any item of the key equals compare or, for an item "lo-hi", when compare falls
        /// numerically inside it. Example: items "10-20" and "30" with compare "15" give true.
        /// </summary>
        public virtual bool isInKey(string key, string compare, bool defaultvalue)
        {
            // With no compare text or an empty map, defaultvalue comes back without reading the
            // key.
            if (compare == null || compare.Length == 0 || properties.Count == 0)
            {
                return defaultvalue;
            }
            string[] strAr = getStringArrayKey(key);
            bool contains = defaultvalue;
            if (strAr != null && strAr.Length > 0)
            {
                for (int i = 0; i < strAr.Length; i++)
                {
                    string value = strAr[i];
                    contains = hasText(value, compare);
                    if (contains)
                    {
                        break;
                    }
                }
            }
            return contains;
        }

        /// <summary>
        /// Same matching as isInKey, inverted only when the key has items; a missing key returns
        /// defaultvalue unchanged.
        /// </summary>
        public virtual bool isNotInKey(string key, string compare, bool defaultvalue)
        {
            if (compare == null || compare.Length == 0 || properties.Count == 0)
            {
                return defaultvalue;
            }
            string[] strAr = getStringArrayKey(key);
            bool contains = defaultvalue;
            if (strAr != null && strAr.Length > 0)
            {
                for (int i = 0; i < strAr.Length; i++)
                {
                    string value = strAr[i];
                    contains = hasText(value, compare);
                    if (contains)
                    {
                        break;
                    }
                }
                contains = !contains;
            }
            return contains;
        }

        /// <summary>
        /// Tests exact equality first; otherwise a pattern with one '-' splitting into two parts is
        /// taken as an inclusive numeric range. Non-numeric text never matches a range.
        /// </summary>
        private bool hasText(string pattern, string text)
        {
            bool contains = pattern.Equals(text);
            if (!contains && pattern.IndexOf('-')!=-1)
            {
                string[] arr = StringHelperClass.Split(pattern, "[-]",true);
                if (arr != null && arr.Length == 2)
                {
                    long? val = getLong(text);
                    if (!val.HasValue)
                    {
                        return contains;
                    }
                    
                    long? start = getLong(arr[0]);
                    long? stop = getLong(arr[1]);
                    if (start.HasValue && stop.HasValue)
                    {
                        // Reversed bounds are swapped, so "20-10" behaves like "10-20".
                        if (start > stop)
                        {
                            long? tmp = start;
                            start = stop;
                            stop = tmp;
                        }
                    }

                    // A bound that does not parse leaves that side open; with bounds "5" and "x",
                    // every number from 5 up matches.
                    contains = !start.HasValue || !(start.Value.CompareTo(val.Value) > 0);
                    if (contains)
                    {
                        contains = !stop.HasValue || !(stop.Value.CompareTo(val.Value) < 0);
                    }
                }
            }
            return contains;
        }

        /// <summary>
        /// Parses through double and casts, which truncates toward zero: "3.9" gives 3 and "-2.7"
        /// gives -2.
        /// </summary>
        private long? getLong(string text)
        {
            long? value = null;
            double? val = getDouble(text);
            if (val.HasValue)
            {
                value = (long) val.Value;
            }
            return value;
        }

        private double? getDouble(string text)
        {
            double? value = null;
            try
            {
                // double.Parse follows the current culture's number format; any failure gives
                // null.
                value = double.Parse(text);
            }
            catch (Exception)
            {
                value = null;
            }
            return value;
        }

        /// <summary>
        /// The value must be a plain integer for long.Parse; decimals or other text fall back to
        /// defaultvalue.
        /// </summary>
        public virtual long getLongKey(string key, long defaultvalue)
        {
            string text = getValue(key, defaultvalue.ToString());
            long val = defaultvalue;

            try
            {
                val = long.Parse(text);
            }
            catch (Exception)
            {
                val = defaultvalue;
            }
            return val;
        }

        /// <summary>
        /// When the value contains one of the operator names tested below, in any letter case, it
        /// is replaced by that operator's SMSC constant, the first match winning. Otherwise the
        /// upper-cased value is returned.
        /// </summary>
        public virtual string getSmscKey(string key, string defaultvalue)
        {
            //Configure the service center
            string text = getStringKey(key, defaultvalue);
            if (text != null)
            {
                text = text.ToUpper();
                if (text.Contains("TIM"))
                {
                    text = FileProperties.TIM_SMSC;
                }
                else if (text.Contains("OMNITEL"))
                {
                    text = FileProperties.OMNITEL_SMSC;
                }
                else if (text.Contains("WIND"))
                {
                    text = FileProperties.WIND_SMSC;
                }
                else if (text.Contains("MOVISTAR"))
                {
                    text = FileProperties.MOVISTAR_SMSC;
                }
                else if (text.Contains("TELCEL"))
                {
                    text = FileProperties.TELCEL_SMSC;
                }
            }
            return text;
        }

        /// <summary>
        /// Unit letters g, y, m, h and s are stripped but not applied, so "30s" and "5m" both parse
        /// as plain numbers: 30 and 5, not 300.
        /// </summary>
        public virtual int getIntegerKey(string key, int defaultvalue)
        {
            string text = getValue(key, defaultvalue.ToString());
            if (text == null || text.Trim().Length == 0)
            {
                return defaultvalue;
            }
            text = text.ToLower();
            text = text.Replace("g", "");
            text = text.Replace("y", "");
            text = text.Replace("m", "");
            text = text.Replace("h", "");
            text = text.Replace("s", "");

            int val = defaultvalue;
            try
            {
                val = int.Parse(text);
            }
            catch (Exception)
            {
                val = defaultvalue;
            }
            return val;
        }

        /// <summary>
        /// Strips the same letters and parses the rest as base 2: "101" gives 5. Text that is not
        /// binary, including a missing key's decimal default, ends with defaultvalue.
        /// </summary>
        public virtual int getBinaryKey(string key, int defaultvalue)
        {
            string text = getValue(key, defaultvalue.ToString());
            if (text == null || text.Trim().Length == 0)
            {
                return defaultvalue;
            }
            text = text.ToLower();
            text = text.Replace("g", "");
            text = text.Replace("y", "");
            text = text.Replace("m", "");
            text = text.Replace("h", "");
            text = text.Replace("s", "");

            int val = defaultvalue;
            try
            {
                val = Convert.ToInt32(text, 2);
            }
            catch (Exception)
            {
                val = defaultvalue;
            }
            return val;
        }

        /// <summary>
        /// Returns null when the key has no items; items that cannot be parsed become null entries.
        /// </summary>
        public virtual float? [] getMeasureArray(string key)
        {
            string[] arrText = getStringArrayKey(key);
            if (arrText == null || arrText.Length == 0)
            {
                return null;
            }
            float? [] arr = new float?[arrText.Length];
            for (int i = 0; i < arrText.Length; i++)
            {
                arr[i] = parseMeasureKey(arrText[i]);
            }
            return arr;
        }

        /// <summary>
        /// Strips the unit letters m, v and a, and divides by 1000 when any 'm' was present.
        /// Example "250mA": lower-cased, 'm' seen, stripped to "250", giving 0.25; "3.3V" gives
        /// 3.3.
        /// </summary>
        private float? parseMeasureKey(string text)
        {
            if (text == null || text.Length == 0)
            {
                return null;
            }
            text = text.ToLower().Trim();
            bool mill = text.Contains("m");
            // The two-letter units are removed before single letters; all of them are plain
            // substring removals.
            text = text.Replace("ma", "").Replace("mv", "").Replace("m", "").Replace("v", "").Replace("a", "").Trim();
            double? val = MathUtility.parseDouble(text);
            float? res = null;

            if (val != null)
            {
                res = (float) val.Value;
                if (mill)
                {
                    res = res / 1000;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns defaultvalue when the text is empty or parseMeasureKey cannot read a number from
        /// it.
        /// </summary>
        public virtual float getMeasureKey(string key, float defaultvalue)
        {
            float val = defaultvalue;
            string text = getStringKey(key);
            if (text == null || text.Length == 0)
            {
                return val;
            }
            float? res = parseMeasureKey(text);
            if (res != null)
            {
                val = res.Value;
            }
            return val;
        }

        /// <summary>
        /// Strips '%' and divides by 100: "25%" gives 0.25. When defaultvalue is used it goes
        /// through the same parsing, and unreadable text gives 0 rather than a default.
        /// </summary>
        public virtual float getPercentageKey(string key, string defaultvalue)
        {
            float result = 0;
            string val = getValue(key, defaultvalue);
            if (val != null)
            {
                val = val.Replace("%", "").Trim();
                double? d = MathUtility.parseDouble(val);
                if (d != null)
                {
                    result = (float)(d.Value / 100.0);
                }
            }
            return result;
        }

        /// <summary>
        /// Strips the same unit letters as getIntegerKey; if MathUtility.parseDouble returns null,
        /// reading Value throws and the catch returns defaultvalue.
        /// </summary>
        public virtual double getDoubleKey(string key, double defaultvalue)
        {
            string text = getValue(key, defaultvalue.ToString());
            if (text == null || text.Trim().Length == 0)
            {
                return defaultvalue;
            }
            text = text.ToLower();
            text = text.Replace("g", "");
            text = text.Replace("y", "");
            text = text.Replace("m", "");
            text = text.Replace("h", "");
            text = text.Replace("s", "");

            double val = defaultvalue;
            try
            {
                val = MathUtility.parseDouble(text).Value;
            }
            catch (Exception)
            {
                val = defaultvalue;
            }
            return val;
        }

        /// <summary>
        /// Accepts yes, true, y, si, s, t and sì in any case as true; any other text gives false.
        /// </summary>
        public virtual bool getBooleanKey(string key, bool defaultvalue)
        {
            // The default is passed as "yes" or "no", so a missing key comes back through the same
            // word check as defaultvalue.
            string text = getValue(key, defaultvalue ? "yes" : "no");
            bool val = defaultvalue;
            if (text != null || text.Trim().Length > 0)
            {
                text = text.Trim();

                val = text.Equals("yes", StringComparison.CurrentCultureIgnoreCase) || text.Equals("true", StringComparison.CurrentCultureIgnoreCase) || text.Equals("y", StringComparison.CurrentCultureIgnoreCase) || text.Equals("si", StringComparison.CurrentCultureIgnoreCase) || text.Equals("s", StringComparison.CurrentCultureIgnoreCase) || text.Equals("t", StringComparison.CurrentCultureIgnoreCase) || text.Equals("sì", StringComparison.CurrentCultureIgnoreCase);
            }
            return val;
        }


        #region method---directory----
        /// <summary>
        /// Appends a trailing separator in the path's own style: '/' when the path already contains
        /// one, a backslash otherwise; a path already ending in either is returned as is.
        /// </summary>
        private string completeDirectory(string directory)
        {
            if (directory == null)
            {
                return null;
            }
            string text = directory;
            // An empty string has no last character, so indexing it throws.
            char lastChar = text[text.Length - 1];
            if (lastChar != '\\' && lastChar != '/')
            {
                if (text.IndexOf('/') != -1)
                {
                    text += "/";
                }
                else
                {
                    text += "\\";
                }
            }
            return text;

        }

        /// <summary>
        /// Resolves and creates the directory through getDirectoryKey, then appends filename to it.
        /// </summary>
        public virtual AFile getFileKey(string directoryKey, string filename, string defaultDir)
        {
            directoryKey = getDirectoryKey(directoryKey, defaultDir);
            // A path starting with one backslash gets a second, giving the double-backslash form
            // of a network path.
            if (directoryKey.StartsWith("\\", StringComparison.Ordinal))
            {
                directoryKey = "\\" + directoryKey;
            }
            return new AFile(directoryKey + filename);
        }

        /// <summary>
        /// Returns the directory path with doubled backslashes collapsed, after asking
        /// FileSystemUtility to create it, and with a trailing separator added.
        /// </summary>
        public virtual string getDirectoryKey(string key, string defaultvalue)
        {
            string text = getValue(key, defaultvalue);
            if (text != null)
            {
                // Each pass halves runs of backslashes, so three passes fold a run of up to eight
                // into one: 8, 4, 2, 1.
                text = text.Replace("\\\\", "\\");
                text = text.Replace("\\\\", "\\");
                text = text.Replace("\\\\", "\\");
            }
            try{
                TorneLor.util.FileSystemUtility.createDirectories(text);
            } catch (Exception) {
                // If creating the directories throws, the raw defaultvalue is used instead,
                // without collapsing or creating it.
                text = defaultvalue;
            }
            text = completeDirectory(text);
            return text;
        }

        /// <summary>
        /// Same cleanup and directory creation as getDirectoryKey, but no trailing separator is
        /// added.
        /// </summary>
        public virtual string getFilePathKey(string key, string defaultvalue)
        {
            string text = getValue(key, defaultvalue);
            if (text != null)
            {
                text = text.Replace("\\\\", "\\");
                text = text.Replace("\\\\", "\\");
                text = text.Replace("\\\\", "\\");
            }
            try {
                TorneLor.util.FileSystemUtility.createDirectories(text);
            } catch (Exception) {
                text = defaultvalue;
            }
            return text;
        }
        #endregion

        /// <summary>
        /// Builds the full key: all prefixes from the stack, newest first, then key, then
        /// formatting with parameters through StringUtility.format.
        /// </summary>
        public virtual string getKeyName(string key, params object[] parameters)
        {
            if (listKeyPrefixes.Count > 0)
            {
                TorneLor.utility.AStringBuilder builder = new TorneLor.utility.AStringBuilder();
                System.Collections.Generic.IEnumerator<string> enumerator = listKeyPrefixes.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    string item = enumerator.Current;
                    builder.Append(item);
                }
                builder.Append(key);
                key = builder.ToString();
            }
            if (key.Contains("%s"))
            {
                // When keyInstance is null, getValue's call passes a one-element array holding
                // null; this swaps it for an empty string so a %s placeholder still receives an
                // argument.
                if (parameters == null || parameters.Length == 0 || parameters.Length == 1 && parameters[0] == null)
                {
                    parameters = new object[] {""};
                }
            }
            key = StringUtility.format(key, parameters);
            if (key != null)
            {
                // Folds a doubled dot left where a prefix and key both supply one: prefix "gsm."
                // with key ".port" gives "gsm.port". The single Replace pass turns three dots into
                // two, not one.
                key = key.Replace("..", ".");
            }
            return key;
        }

        /// <summary>
        /// Central lookup behind every getter. Returns the trimmed stored value, or defaultvalue
        /// when the map is empty, the key is missing or the stored value is the key's own marker;
        /// aliases are then expanded in whichever text was chosen.
        /// </summary>
        protected internal virtual string getValue(string key, string defaultvalue)
        {
            string val = defaultvalue;
            lock (properties)
            {
                if (properties != null && properties.Count != 0)
                {
                    // While the map is empty this expansion is skipped, so the marker below is
                    // built from the raw key.
                    key = getKeyName(key, keyInstance);
                    string text = null;
                    if (key != null)
                    {
                        try
                        {
                            // A missing key leaves text null whether the indexer throws or returns
                            // null.
                            text = properties[key];
                        }
                        catch (Exception)
                        {
                            //NOTHING
                        }
                        if (text != null)
                        {
                            val = text.Trim();
                        }
                    }
                }
            } // fine del synchronized
            // A stored value equal to "#fullkey??#" is treated like a missing key, matching the
            // marker getStringKey(key) uses as its default.
            string defaultKey = "#" + key + "??#";
            if (val != null && val.Equals(defaultKey))
            {
                val = defaultvalue;
            }
            // Each ${name} is replaced by its alias when the alias is not blank. Example: alias
            // home set to "/opt/app" turns "${home}/logs" into "/opt/app/logs"; defaults are
            // expanded too.
            if (val != null && val.Length > 0 && mapAliases.Count > 0)
            {
                lock (mapAliases)
                {
                    Dictionary<string, string>.KeyCollection.Enumerator keyEnumr = mapAliases.Keys.GetEnumerator();
                    while (keyEnumr.MoveNext())
                    {
                        string s2 = keyEnumr.Current;
                        string alias = mapAliases[s2];
                        if (alias != null && alias.Trim().Length > 0)
                        {
                            val = val.Replace("${" + s2 + "}", alias);
                        }
                    }
                } // fine del synchronized
            }
            return val;
        }

        /// <summary>
        /// Splits on commas and keeps only items that parse as integers. A missing key yields the
        /// "#key??#" marker, which parses to nothing, so the result is an empty list, not null.
        /// </summary>
        public virtual IList<int?> getListIntegerKey(string key)
        {
            string text = getStringKey(key);
            if (text == null || text.Trim().Length == 0)
            {
                return null;
            }
            IList<int?> val = new List<int?>();
            string[] arrText = StringUtility.splitText(text, ',', true);
            for (int i = 0; i < arrText.Length; i++)
            {
                try
                {
                    int? value = int.Parse(arrText[i]);
                    val.Add(value);
                }
                catch (Exception)
                {
                    //nothing
                }
            }
            return val;
        }

        /// <summary>
        /// Same as getListIntegerKey but for doubles; unparsable items are dropped rather than kept
        /// as nulls.
        /// </summary>
        public virtual IList<double?> getListDoubleKey(string key)
        {
            string text = getStringKey(key);
            if (text == null || text.Trim().Length == 0)
            {
                return null;
            }
            IList<double?> val = new List<double?>();
            string[] arrText = StringUtility.splitText(text, ',', true);
            foreach (string s2 in arrText)
            {
                double? value = MathUtility.parseDouble(s2);
                if (value != null)
                {
                    val.Add(value);
                }
            }
            return val;
        }

        /// <summary>
        /// Turns duration text into a DateTime whose ticks count from the start of year 1. The unit
        /// comes from a letter: s for seconds, m minutes, h hours, g days. A bare integer means
        /// seconds, and text with no unit letter that is not an integer gives null.
        /// </summary>
        private DateTime? parseDateTime(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is DateTime)
            {
                return (DateTime) value;
            }
            string text = value.ToString();
            if (text == null || text.Trim().Length == 0)
            {
                return null;
            }
            bool hasDay = text.Contains("g") || text.Contains("G");
            bool hasHour = text.Contains("h") || text.Contains("H");
            bool hasMinute = text.Contains("m") || text.Contains("M");
            bool hasSecond = text.Contains("s") || text.Contains("S");
            // A plain integer such as "90" is taken as seconds.
            if (parseInt(text, -1) != -1)
            {
                hasSecond = true;
            }
            text = text.Replace("g", "");
            text = text.Replace("G", "");
            text = text.Replace("h", "");
            text = text.Replace("H", "");
            text = text.Replace("m", "");
            text = text.Replace("M", "");
            text = text.Replace("s", "");
            text = text.Replace("S", "");
            DateTime? val = null;
            // Units are checked in order s, m, h, g and only one applies: "1h30m" becomes "130"
            // minutes. "90s" gives 90 times TicksPerSecond, i.e. 900,000,000 ticks.
            if (hasSecond)
            {
                long d = parseInt(text, 0);
                d *= TimeSpan.TicksPerSecond;
                val = new DateTime(d);
            }
            else if (hasMinute)
            {
                long d = parseInt(text, 0);
                d *= TimeSpan.TicksPerMinute;
                val = new DateTime(d);
            }
            else if (hasHour)
            {
                long d = parseInt(text, 0);
                d *= TimeSpan.TicksPerHour;
                val = new DateTime(d);
            }
            else if (hasDay)
            {
                long d = parseInt(text, 0);
                d *= TimeSpan.TicksPerDay;
                val = new DateTime(d);
            }
            return val;
        }

        /// <summary>
        /// Reads ddMMyy or ddMMyyyy digits; any other length gives null. Years below 2000 are moved
        /// into the 2000s, so a two-digit year yy becomes 20yy.
        /// </summary>
        private DateTime? parseSimpleDate(string text)
        {
            try
            {
                int day = -1, month = -1, year = -1;
                if (text.Length == 6)
                {
                    day = parseInt(text, 0, 2, 0);
                    month = parseInt(text, 2, 4, 0);
                    year = parseInt(text, 4, 6, 0);
                }
                else if (text.Length == 8)
                {
                    day = parseInt(text, 0, 2, 0);
                    month = parseInt(text, 2, 4, 0);
                    year = parseInt(text, 4, 8, 0);
                }
                if (day >= 0 && month >= 0 && year >= 0)
                {
                    if (year < 2000)
                    {
                        year = 2000 + (year%100);
                    }
                    return DateUtility.toDate(year, month, day);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Parses the substring from start to stop; out-of-range positions or non-digits give
        /// defaultvalue.
        /// </summary>
        private int parseInt(string text, int start, int stop, int defaultvalue)
        {
            int val = defaultvalue;
            try
            {
                text = text.Substring(start, stop - start);
                val = parseInt(text, defaultvalue);
            }
            catch (Exception)
            {
                val = defaultvalue;
            }
            return val;
        }

        /// <summary>
        /// Reads a time of day as "h:mm", "h.mm.ss" (colons become dots first) or as compact
        /// digits. Any part that is missing or negative gives null.
        /// </summary>
        private DateTime? parseSimpleTime(string text)
        {
            if (text == null || text.Trim().Length == 0)
            {
                return null;
            }
            DateTime? val = null;
            try
            {
                int hour = -1, min = -1, sec = -1;
                text = text.Trim();
                text = text.Replace(":", ".");
                string[] arr = StringUtility.splitText(text, '.', true);
                // With separators, seconds default to 0 when only two parts are given; "7:30"
                // gives hour 7, minute 30, second 0.
                if (arr.Length > 1)
                {
                    hour = parseInt(arr[0], -1);
                    min = parseInt(arr[1], -1);
                    sec = parseInt(arr.Length > 2 ? arr[2] : "0", -1);
                }
                else if (text.Length == 4)
                {
                    // Four digits are read as hhmm with seconds set to 0.
                    hour = parseInt(text, 0, 2, -1);
                    min = parseInt(text, 2, 4, -1);
                    sec = 0;
                }
                else if (text.Length == 6)
                {
                    hour = parseInt(text, 0, 2, -1);
                    min = parseInt(text, 2, 4, -1);
                    sec = parseInt(text, 4, 8, -1);
                }
                if (hour >= 0 && min >= 0 && sec >= 0)
                {
                    val = DateUtility.toTime(hour, min, sec);
                }
            }
            catch (Exception)
            {
                val = null;
            }
            return val;
        }

        /// <summary>
        /// int.Parse with defaultvalue returned on any failure; the initial -1 is always
        /// overwritten.
        /// </summary>
        private int parseInt(string text, int defaultvalue)
        {
            int val = -1;
            try
            {
                val = int.Parse(text);
            }
            catch (Exception)
            {
                val = defaultvalue;
            }
            return val;
        }

        /// <summary>
        /// Reads a duration or time of day for key. A default that is not a DateTime is parsed with
        /// parseDateTime; a missing key returns that default, cast to DateTime.
        /// </summary>
        public virtual DateTime getDateKey(string key, object defaultvalue)
        {
            string text = getStringKey(key, null);
            if (defaultvalue != null && !(defaultvalue is DateTime))
            {
                defaultvalue = parseDateTime(defaultvalue.ToString());
            }
            if (text == null || text.Trim().Length == 0)
            {
                return (DateTime) defaultvalue;
            }
            // Duration text is tried before time-of-day text; if neither parses, reading Value
            // throws InvalidOperationException.
            return (parseDateTime(text) ?? parseSimpleTime(text)).Value;
        }

        /// <summary>
        /// patterns alternate a comma-separated list of names with the number to return. Example:
        /// patterns "low,l", 1, "high,h", 2 and value "H" give 2; no match gives defaultvalue.
        /// </summary>
        public virtual int getEnumerationKey(string key, int defaultvalue, params object[] patterns)
        {
            string text = getStringKey(key);
            if (text == null || text.Trim().Length == 0)
            {
                return defaultvalue;
            }
            int val = defaultvalue;
            int len = patterns.Length;
            for (int i = 0; i < len; i++)
            {
                // The i++ inside the index moves i onto the number of the pair, and the loop's own
                // increment then skips to the next name list.
                string[] arrPattern = StringUtility.splitText(patterns[i++].ToString(), ',', true);
                for (int j = 0; j < arrPattern.Length; j++)
                {
                    if (arrPattern[j] != null && arrPattern[j].Trim().Length != 0)
                    {
                        if (text.Equals(arrPattern[j], StringComparison.CurrentCultureIgnoreCase))
                        {
                            val = parseInt(patterns[i].ToString(), defaultvalue);
                            // Only the inner loop stops, so later pairs are still checked and the
                            // last matching pair wins.
                            break;
                        }
                    }
                }
            }
            return val;
        }

        /// <summary>
        /// Returns a two-element start/stop list, or null when neither the value nor the default
        /// has text. Two comma-separated items are parsed as durations; a single item means a span
        /// ending now.
        /// </summary>
        public virtual IList<DateTime?> getRangeDateKey(string key, string defaultvalue)
        {
            string text = getStringKey(key, null);
            if (text == null || text.Trim().Length == 0)
            {
                text = defaultvalue;
            }
            IList<DateTime?> values = null;
            if (text == null || text.Trim().Length == 0)
            {
                return values;
            }
            string[] arrValue = StringUtility.splitText(text, ',', true);
            if (arrValue != null && arrValue.Length > 0)
            {
                DateTime? start = null;
                DateTime? stop = null;
                if (arrValue.Length == 1)
                {
                    // Example "1h": 3600 seconds, so the range runs from one hour before now to
                    // now. The whole text is parsed here, not the split item.
                    DateTime time = (DateTime) parseDateTime(text);
                    long timeMs = time.Ticks/TimeSpan.TicksPerSecond;
                    stop = DateTime.Now;
                    start = DateUtility.addTime(stop.Value, DateUtility.CALENDAR.SECONDS, -1 * (int) timeMs);
                }
                else
                {
                    start = parseDateTime(arrValue[0]);
                    stop = parseDateTime(arrValue[1]);
                }
                if (start.HasValue && stop.HasValue)
                {
                    // Reversed bounds are swapped so start never comes after stop.
                    if (start > stop)
                    {
                        DateTime? d = start;
                        start = stop;
                        stop = d;
                    }
                }
                values = new List<DateTime?>();
                values.Add(start);
                values.Add(stop);
            }
            return values;
        }

        public virtual DateTime? getStartDateKey(string key, string defaultvalue)
        {
            // Takes the start element of getRangeDateKey's two-element list.
            return getRangeDateKey(key, defaultvalue)[0];
        }

        public virtual DateTime? getStopDateKey(string key, string defaultvalue)
        {
            // Takes the stop element of getRangeDateKey's two-element list.
            return getRangeDateKey(key, defaultvalue)[1];
        }

        public virtual int getTimeKey(string key, object defaultvalue)
        {
            DateTime date = getDateKey(key, defaultvalue);
            int val = 0;
            int hour = DateUtility.getHour(date);
            int min = DateUtility.getMinute(date);
            int sec = DateUtility.getSecond(date);
            // Combines DateUtility's hour, minute and second of the parsed value into seconds:
            // hour times 3600 plus minute times 60 plus second.
            val = sec + (min*60) + (hour*3600);
            return val;
        }

        /// <summary>
        /// Returns a period in seconds: "5m" gives 300, "2h" 7200, "1g" 86400, and a bare "45"
        /// gives 45. Text like "1:30" with no unit is read as a time of day instead; a missing key
        /// returns defaultvalue.
        /// </summary>
        public virtual int? getFrequencyKey(string key, int? defaultvalue)
        {
            string text = getStringKey(key, null);
            if (text == null || text.Trim().Length == 0)
            {
                return defaultvalue;
            }
            bool hasDay = text.Contains("g") || text.Contains("G");
            bool hasHour = text.Contains("h") || text.Contains("H");
            bool hasMinute = text.Contains("m") || text.Contains("M");
            bool hasSecond = text.Contains("s") || text.Contains("S");
            // Colons and dots mark a time of day; this path is used only when no unit branch set a
            // value.
            bool hasSimpleTime = text.Contains(".") || text.Contains(":");
            if (parseInt(text, -1) != -1)
            {
                hasSecond = true;
            }
            text = text.Replace("g", "");
            text = text.Replace("G", "");
            text = text.Replace("h", "");
            text = text.Replace("H", "");
            text = text.Replace("m", "");
            text = text.Replace("M", "");
            text = text.Replace("s", "");
            text = text.Replace("S", "");
            int? val = null;
            if (hasSecond)
            {
                // With a unit letter present, text that does not parse gives 0 rather than
                // defaultvalue.
                val = parseInt(text, 0);
            }
            else if (hasMinute)
            {
                val = parseInt(text, 0);
                val = val*60;
            }
            else if (hasHour)
            {
                val = parseInt(text, 0);
                val = val*3600;
            }
            else if (hasDay)
            {
                val = parseInt(text, 0);
                val = val*86400;
            }
            try
            {
                if (!val.HasValue && hasSimpleTime)
                {
                    DateTime? time = parseSimpleTime(text);
                    if (time.HasValue)
                    {
                        // Sums the seconds, minutes and hours that DateUtility reads from the
                        // parsed time.
                        val = DateUtility.getSecond(time);
                        val = val + DateUtility.getMinute(time)*60;
                        val = val + DateUtility.getHour(time)*60*60;
                    }
                }
            }
            catch (Exception)
            {
                val = null;
            }
            if (!val.HasValue)
            {
                val = defaultvalue;
            }
            return val;
        }

        /// <summary>
        /// Splits on commas and then on '-', giving an interval per item: "1-5,8" gives [1,5] and
        /// [8,8]. Items that fail to parse are skipped, and a missing key's marker parses to
        /// nothing, leaving an empty list.
        /// </summary>
        public virtual IList<IntInterval> getListIntIntervalKey(string key)
        {
            string text = getStringKey(key);
            if (text == null || text.Trim().Length == 0)
            {
                return null;
            }
            IList<TorneLor.domain.IntInterval> values = new List<TorneLor.domain.IntInterval>();
            string[] arrText = StringUtility.splitText(text, ',', true);
            foreach (string strText in arrText)
            {
                string[] arr = StringUtility.splitText(strText, '-',true);
                try
                {
                    TorneLor.domain.IntInterval interval = null;
                    if (arr.Length < 2)
                    {
                        int? val = int.Parse(arr[0]);
                        // A single number becomes an interval whose start and end are equal.
                        interval = new TorneLor.domain.IntInterval(val, val);
                    }
                    else
                    {
                        interval = new TorneLor.domain.IntInterval(int.Parse(arr[0]), int.Parse(arr[1]));
                    }
                    values.Add(interval);
                }
                catch (Exception)
                {
                    //NOTHING
                }
            }
            return values;
        }

        /// <summary>
        /// Returns a sorted set without duplicates or empty items, lower-cased on request; a
        /// missing key gives an empty set.
        /// </summary>
        public virtual ISet<string> getStringSetKey(string key, bool lowerCase)
        {
            ISet<string> strSet = new SortedSet<string>();
            IList<string> strList = getStringListKey(key);
            if (strList != null && strList.Count > 0)
            {
                foreach (string strValue in strList)
                {
                    if (strValue != null && strValue.Length > 0)
                    {
                        string s2 = strValue;
                        if (lowerCase)
                        {
                            s2 = s2.ToLower();
                        }
                        strSet.Add(s2);
                    }
                }
            }
            return strSet;
        }

        public virtual ArrayStringMatcher getArrayStringMatcher(string key)
        {
            // Uses a null default, so a missing key makes the overload return null.
            return getArrayStringMatcher(key, null);
        }

        /// <summary>
        /// Splits the value with the same pattern as getStringArrayKey, trims each item and wraps
        /// them in an ArrayStringMatcher; blank text gives null.
        /// </summary>
        public virtual ArrayStringMatcher getArrayStringMatcher(string key, string defaultvalue)
        {
            string text = getStringKey(key, defaultvalue);
            if (text == null || text.Trim().Length == 0)
            {
                return null;
            }
            string[] arrNumber = StringHelperClass.Split(text, "[,;]", true);
            if (arrNumber == null || arrNumber.Length == 0)
            {
                // When the split gives nothing, the whole text becomes the only item, so the
                // matcher always gets at least one entry.
                arrNumber = new string[] {text};
            }
            for (int i = 0; i < arrNumber.Length; i++)
            {
                text = arrNumber[i].Trim();
                arrNumber[i] = text;
            }
            return new ArrayStringMatcher(arrNumber);
        }
    }
}
