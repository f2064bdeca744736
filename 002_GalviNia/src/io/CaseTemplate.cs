/*
 * Reads one configuration case from a shared FilePropertiesExt store: each lookup builds a key
 * from a format string plus the case Key and asks the store for it. Subclasses name the device-ID
 * list format through KeyDeviceID, which exist and match turn into a presence test and a
 * membership test. The protected helpers turn raw property text into typed values: yes/no flags,
 * space-separated tokens, durations, day-month-year timestamps, thousandth-scaled numbers, and
 * +/-/= adjustments that IncrementValue applies to a current number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using GalviNia.logger;
using GalviNia.utility;
using TorneLor.utility;
using GalviNia.account;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.io {
    internal abstract class CaseTemplate 
    {
        private readonly FilePropertiesExt properties;
        public abstract string KeyDeviceID { get; }
        protected internal CaseTemplate(int? key, FilePropertiesExt properties) {
            this.Key = key;
            this.properties = properties;
        }

        public int? Key { get; }

        public virtual FilePropertiesExt Properties {
            get {
                return properties;
            }
        }
        /// <summary>
        /// Formats only when at least one argument is supplied; otherwise the format itself is the
        /// key. String.Format fills only composite {n} placeholders, so other text in the format
        /// passes through unchanged.
        /// </summary>
        protected internal virtual string getKey(String format, params object[] parameters) {
            if (parameters!=null && parameters.Length>0) {
                format = String.Format(format, parameters);
            }
            return format;
        }
        protected bool existKey(string format) {
            var key = getKey(format, Key);
            return properties.existKey(key);
        }
        /// <summary>
        /// Returns true without asking the store only when value is null and the key is absent.
        /// Otherwise value.ToString() goes to the store; a null int? renders as "", so a present
        /// key is checked against an empty string.
        /// </summary>
        protected bool isInKey(string format, int? value) {
            string key = getKey(format, this.Key);
            bool no_compare;
            no_compare = (value == null);
            no_compare = no_compare && !properties.existKey(key);
            if (!no_compare) {
                return properties.isInKey(key, value.ToString(), false);
            }
            return no_compare;
        }
        protected bool? getBooleanKey(string format, params object[] args) {
            // Key always goes first, then the caller's arguments; getStringKey builds its key the
            // same way.
            var list = new List<object>();
            list.Add(this.Key);
            list.AddRange(args);
            args = list.ToArray();
            string key = getKey(format, args);
            var text = properties.getStringKey(key);
            bool? output = null;
            // Blankness is tested on trimmed text, but the words below are compared untrimmed, so
            // " yes " gives null rather than true.
            if (text!=null && text.Trim().Length>0) {
                text = text.ToLower();
                // Any other non-blank text leaves the result null, so callers can keep their
                // current setting.
                if (text.Equals("yes") || text.Equals("si") || text.Equals("da") || text.Equals("1") || text.Equals("true")) {
                    output = new bool?(true);
                } else if (text.Equals("no") || text.Equals("0") || text.Equals("false")) {
                    output = new bool?(false);
                }
            }
            
            return output;
        }

        protected internal virtual string getStringKey(string format, params object[] args) {
            var list = new List<object>();
            list.Add(this.Key);
            list.AddRange(args);
            args = list.ToArray();
            var key = getKey(format, args);
            return properties.getStringKey(key);
        }

        public bool exist() {
            // size is fixed at 1, so only the existence of the device-ID key decides the result.
            var size = 1;
            var key = KeyDeviceID;
            return (size!=0) && existKey(key);
        }

        public bool match(DeviceAccount device) {
            var key = KeyDeviceID;
            // Delegates to isInKey with the device's ID, so that method's null and missing-key
            // rules apply.
            return isInKey(key, device.DeviceID);
        }

        /// <summary>
        /// Lowercases the text, turns backslash, slash, colon and semicolon into '|', then splits
        /// the trimmed text at spaces, so '|' stays inside the tokens. Null or empty input gives
        /// null.
        /// </summary>
        protected string[] getPipeTexts(string text) {
            if (text==null || text.Length==0) return null;
            text = text.ToLower();
            text = text.Replace('\\', '|');
            text = text.Replace('/', '|');
            text = text.Replace(':', '|');
            text = text.Replace(';', '|');
            return StringUtility.splitText(text.Trim(), ' ');
        }

        protected string getPipeText(string text, int index) {
            var texts = getPipeTexts(text);
            string value;
            try {
                // A negative index counts from the end, so -1 is the last token. A null token
                // array or an out-of-range index throws here and becomes null.
                if (index<0) index += texts.Length;
                value = texts[index];
            } catch (Exception) {
                value = null;
            }
            return value;
        }

        protected DateTime? getDateTime(string text) {
            if (text==null || text.Length==0) return null;
            DateTime? value = null;
            var first = getPipeText(text, 0);
            // A first token ending in a letter is read as a duration: "90m" gives 5400 seconds, so
            // the result is now plus 5400 s. If getSeconds returns null, the text falls through to
            // date parsing.
            var seconds = first!=null && first.Length>0 && char.IsLetter(first[first.Length-1]) ? getSeconds(text, 0, null) : null;
            if (seconds!=null) {
                value = DateTime.Now;
                value = DateUtility.addDate(value.Value, DateUtility.CALENDAR.SECOND, seconds.Value);
            } else {
                // REPLACE NON SIGNIFICATIVE CHARS BY SPACE
                text = text.Replace("-", " ");
                text = text.Replace("\\", " ");
                text = text.Replace("/", " ");
                text = text.Replace(".", " ");
                text = text.Replace(":", " ");
                text = text.Replace(";", " ");
                // PARSING TEXT PARTS
                var parts = getPipeTexts(text);
                // Fields are positional: day, month and year, then an optional hour, minute and
                // second that default to 0. An unreadable day, month or year gives -1, so the
                // method returns null.
                int day = getIntValue(parts, 0, -1);
                int month = getIntValue(parts, 1, -1);
                int year = getIntValue(parts, 2, -1);
                if (day>0 && month>0 && year>0) {
                    // A two-digit year such as 24 therefore becomes 2024.
                    if (year<1900) year += 2000; // using 2000 as next millenium
                    int hour = getIntValue(parts, 3, 0);
                    int minute = getIntValue(parts, 4, 0);
                    int second = getIntValue(parts, 5, 0);
                    value = DateUtility.toDateTime(year, month, day, hour, minute, second);
                }
            }
            return value;
        }

        /// <summary>
        /// A negative index counts from the end. A null array, an out-of-range index or non-integer
        /// text all give defaultvalue.
        /// </summary>
        protected int getIntValue(string[] text, int index, int defaultvalue) {
            int value = defaultvalue;
            try {
                if (index<0) index += text.Length;
                value = int.Parse(text[index]);
            } catch (Exception) {
                value = defaultvalue;
            }
            return value;
        }

        /// <summary>
        /// Reads the token at index as a number followed by a one-character unit. 'h' multiplies by
        /// 3600, 'm' by 60, and any other unit leaves the number as seconds, so "2h" gives 7200 and
        /// "45s" gives 45. Fractions are truncated.
        /// </summary>
        protected int? getSeconds(string text, int index, int? defaultvalue) {
            if (text==null || text.Length==0) return defaultvalue;
            int? value = null;
            try {
                var notext = getPipeText(text, index);
                // The last character is always stripped as the unit. A missing token or an
                // unparsable number yields defaultvalue.
                var posttext = notext[notext.Length-1];
                notext = notext.Substring(0, notext.Length-1);
                double notext_val = parseDouble(notext).Value;
                value = (int) notext_val;
                // Zero or negative numbers skip the scaling, so "-2h" returns -2.
                if (notext_val>0) {
                    if (posttext=='h') {
                        notext_val *= 3600;
                    } else if (posttext=='m') {
                        notext_val *= 60;
                    }
                    value = (int) notext_val;
                }
            } catch (Exception) {
                value = defaultvalue;
            }
            return value;
        }

        protected int parseInt(string text, int defaultvalue) {
            int value = defaultvalue;
            try {
                value = int.Parse(text);
            } catch (Exception) {
                value = defaultvalue;
            }
            return value;
        }

        /// <summary>
        /// Tries the current culture first. NumberStyles.Float rejects thousands separators, so
        /// where '.' is the decimal mark, "1,5" fails and is retried as "1.5" in the invariant
        /// culture. Null or still-unreadable text gives null.
        /// </summary>
        protected double? parseDouble(string text) {
            double? value = null;
            try {
                value = double.Parse(text, NumberStyles.Float);
            } catch (Exception) {
                try {
                    text = text.Replace(",", ".");
                    value = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                } catch (Exception) {
                    value = null;
                }
            }
            return value;
        }

        /// <summary>
        /// Splits on the first of '|', '/' or backslash that is present and converts the part at
        /// index through getMilliValue, so "500m/2" at index 0 gives 0.5. Text with no separator
        /// gives NaN.
        /// </summary>
        protected double getMilliValues(String text, int index) {
            var c = '|';
            if (!text.Contains(""+c)) {
                c = '/';
                if (!text.Contains(""+c)) {
                    c = '\\';
                    if (!text.Contains(""+c)) {
                        return double.NaN;
                    }
                }
            }
            var texts = StringUtility.splitText(text, c);
            return getMilliValue(texts[index]);
        }

        /// <summary>
        /// "250m" gives 0.25 and "2" gives 2. Text that parseDouble cannot read makes .Value throw
        /// InvalidOperationException.
        /// </summary>
        protected double getMilliValue(string text) {
            var end_with_m = text.EndsWith("m") || text.EndsWith("M");
            if (end_with_m) {
                text = text.Substring(0, text.Length-1);
            }
            var value = parseDouble(text).Value;
            if (end_with_m) {
                value /= 1000;
            }
            return value;
        }

        /// <summary>
        /// An optional leading '+', '-' or '=' picks the type, and the rest must be an integer:
        /// "+5" increments by 5, "-3" decrements by 3, and a bare "7" assigns 7. Blank text or a
        /// missing token gives null.
        /// </summary>
        protected IncrementValue getIncrementValue(String text, int index, Logger logger) {
            if (text==null || text.Length==0) return null;
            text = getPipeText(text, index);
            if (text==null || text.Length==0) return null;
            IncrementValue value = null;
            try {
                int type = IncrementValue.ASSIGNMENT;
                bool has_type = false;
                switch (text[0]) {
                    case '+':
                        type = IncrementValue.INCREMENT;
                        has_type = true;
                        break;
                    case '-':
                        type = IncrementValue.DECREMENT;
                        has_type = true;
                        break;
                    case '=':
                        type = IncrementValue.ASSIGNMENT;
                        has_type = true;
                        break;
                    // DEFAULT >> IncrementValue.ASSIGNMENT;
                }
                if (type!=-1) {
                    if (has_type) text = text.Substring(1);
                    int text_value = int.Parse(text);
                    value = new IncrementValue(type, text_value);
                }
            } catch (Exception ex) {
                logger.exception(ex);
                logger.error("ERRORS DURING PARSING STRING \"" + text + "\" HAVING INDEX " + index, text, index);
                value = null;
            }
            return value;
        }
    }

    internal class IncrementValue {
        public static int ASSIGNMENT = 0; // equale <> like
        public static int DECREMENT = 2;
        public static int INCREMENT = 1;
        readonly int type;
        readonly int value;
        public IncrementValue(int type, int value) {
            this.type = type;
            this.value = value;
        }
        /// <summary>
        /// Prints the sign, a space, then the operand, e.g. "+ 5".
        /// </summary>
        public string ToString() {
            AStringBuilder output = new AStringBuilder();
            if (type==ASSIGNMENT) output.Append("=");
            else if (type==INCREMENT) output.Append("+");
            else if (type==DECREMENT) output.Append("-");
            output.Append(" ").Append(value);
            return output.ToString();
        }
        /// <summary>
        /// A null current counts as 0: "+5" on 10 gives 15, "-3" on 10 gives 7, "=7" always gives
        /// 7, and "+5" on null gives 5. An unknown type code returns current unchanged.
        /// </summary>
        public int execute(int? current) {
            if (current==null) current = 0;
            int value = current.Value;
            if (type==ASSIGNMENT) value = this.value;
            else if (type==INCREMENT) value += this.value;
            else if (type==DECREMENT) value -= this.value;
            return value;
        }
    }
}
