/*
 * Keeps application settings as AppConfiguration records keyed by ConfigurationKey and reads their
 * text values back as strings, integers, booleans, string lists, matchers and time spans, each
 * with a fallback when the key is absent or the text can't be read. Populate must run first; until
 * then every getter returns its default. GetStringValue is the single lookup the other readers
 * build on, so its rule that an existing key beats the default, even with a null value, carries
 * through to all of them. FillDeviceConfiguration and FillModemConfiguration copy a fixed set of
 * "Device." keys onto device objects using these readers and hard-coded defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneLor.matcher;
using TorneLor.util;
using TorneLor.utility;
using FidoUniversal.domain;
using GalviNia.message.mask;
using GalviNia.utility;

namespace FidoUniversal.core
{
    public class ApplicationConfiguration
    {
        /// <summary>
        /// Backing store from key to record; emptied and refilled by Populate and read by every
        /// getter through GetStringValue.
        /// </summary>
        private IMap<string, AppConfiguration> mapConfigurations;
        public ApplicationConfiguration()
        {
            this.mapConfigurations = new HashMap<string, AppConfiguration>();
        }

        /// <summary>
        /// True only if Application.OperatorManaging holds one of the words GetBooleanValue
        /// accepts; an absent key gives false.
        /// </summary>
        public bool OperatorMeasureManaging
        {
            get
            {
                return GetBooleanValue("Application.OperatorManaging", false);
            }
        }


        public bool LocalMode
        {
            get
            {
                return GetBooleanValue("Application.LocalMode", false);
            }
        }


        /// <summary>
        /// Falls back to "C" only when Application.ContextType is absent; a stored null value comes
        /// back as null.
        /// </summary>
        public string ContextMode
        {
            get
            {
                return GetStringValue("Application.ContextType", "C");
            }
        }

        public bool CustomizationDranovio
        {
            get
            {
                return GetBooleanValue("Application.Customization.Dranovio", false);
            }
        }


        /// <summary>
        /// Rebuilds the map from the list. The map is cleared first, so keys missing from the new
        /// list disappear, and when two records share a key the later one in the list wins.
        /// </summary>
        public void Populate(IList<AppConfiguration> list)
        {
            mapConfigurations.Clear();

            foreach (AppConfiguration configuration in list)
            {
                mapConfigurations[configuration.ConfigurationKey] = configuration;
            }
        }


        /// <summary>
        /// Returns a new list of the stored records, so adding or removing items in it leaves the
        /// map unchanged; the record objects themselves are shared.
        /// </summary>
        public List<AppConfiguration> GetListValues()
        {
            return new List<AppConfiguration>(mapConfigurations.Values);
        }

        /// <summary>
        /// Exact-key lookup with no trimming or case folding. When the key exists its
        /// ConfigurationValue is returned as it is, even if null, so the default only covers absent
        /// keys.
        /// </summary>
        public string GetStringValue(string key, string defaultValue)
        {
            string value = defaultValue;
            if (mapConfigurations.ContainsKey(key))
            {
                value = mapConfigurations[key].ConfigurationValue;
            }

            return value;
        }


        /// <summary>
        /// Reads the text with a null default so absence can be detected, then parses it with
        /// MathUtil.parseInteger; whenever no text is stored or the parse yields null, defaultValue
        /// is returned.
        /// </summary>
        public int GetIntegerValue(string key, int defaultValue)
        {
            int? value = null;
            string val = GetStringValue(key, null);
            if (val != null)
            {
                value = MathUtil.parseInteger(val);
            }

            if (value == null)
            {
                value = defaultValue;
            }

            return value.Value;
        }

        /// <summary>
        /// Lowercases and trims the stored text and compares it with four accepted words; any other
        /// stored text, such as "1" or "on", gives false even when defaultValue is true. Only an
        /// absent key or a null value yields the default. Example: " YES " becomes "yes" and
        /// returns true.
        /// </summary>
        public bool GetBooleanValue(string key, bool defaultValue)
        {
            bool value = defaultValue;

            string val = GetStringValue(key, null);
            if (val != null)
            {
                val = val.ToLower().Trim();

                value = val.Equals("true") || val.Equals("yes") || val.Equals("si") || val.Equals("ja");
            }

            return value;
        }



        /// <summary>
        /// defaultvalue may be a TimeSpan or anything whose text parseTimeSpan reads, such as
        /// "30m"; a non-TimeSpan default is converted first. A missing or blank stored value
        /// returns that default; otherwise the stored text is parsed and the default is ignored,
        /// even if parsing yields null.
        /// </summary>
        public TimeSpan? GetTimeSpanValue(string key, object defaultvalue)
        {
            string stringValue = GetStringValue(key, null);

            if (defaultvalue != null && !(defaultvalue is TimeSpan))
            {
                defaultvalue = parseTimeSpan(defaultvalue.ToString());
            }

            if (stringValue == null || stringValue.Trim().Length == 0)
            {
                return (TimeSpan?) defaultvalue;
            }

            return parseTimeSpan(stringValue);
        }

        /// <summary>
        /// Returns null for a missing or blank value. Otherwise splits on commas and semicolons and
        /// trims each piece; empty pieces are kept, so "a,,b" gives "a", "" and "b".
        /// </summary>
        public ArrayStringMatcher GetArrayStringMatcher(string key, string defaultvalue = null)
        {
            string valueText = GetStringValue(key, defaultvalue);

            if (valueText == null || valueText.Trim().Length == 0)
            {
                return null;
            }

            string[] arr = valueText.Split(',', ';');
            if (arr == null || arr.Length == 0)
            {
                arr = new string[] { valueText };
            }




            for (int n = 0; n < arr.Length; n++)
            {
                valueText = arr[n].Trim();
                arr[n] = valueText;
            }

            return new ArrayStringMatcher(arr);
        }

        /// <summary>
        /// Returns null when the key is absent or its value is empty. Pieces are split on ',' or
        /// ';' and trimmed; a whitespace-only value such as " " yields one empty string rather than
        /// null.
        /// </summary>
        public string[] GetStringArrayValue(string key)
        {
            string value = GetStringValue(key, "");
            string[] arrayValue = null;
            if (value != null && value.Length > 0)
            {
                arrayValue = value.Split(',', ';');
                if (arrayValue == null)
                {
                    arrayValue = new string[] { value };
                }

                for (int n = 0; n < arrayValue.Length; n++)
                {
                    arrayValue[n] = arrayValue[n].Trim();
                }
            }


            return arrayValue;
        }


        /// <summary>
        /// Parses each piece from GetStringArrayValue with int.Parse and silently drops those it
        /// rejects, so "1, x, 3" gives {1, 3}. Returns null when the key is missing or no piece
        /// parses.
        /// </summary>
        public int[] GetIntegerArrayValue(string key)
        {
            int[] intArrayValue = null;

            string[] arr = GetStringArrayValue(key);
            if (arr != null && arr.Length > 0)
            {
                IList<int> lst = new List<int>();
                for (int n = 0; n < arr.Length; n++)
                {
                    string text = arr[n];
                    try
                    {
                        int val = int.Parse(text);
                        lst.Add(val);
                    }
                    catch (Exception) { }
                }

                if (lst.Count > 0)
                {
                    intArrayValue = lst.ToArray();
                }
            }

            return intArrayValue;
        }

        public string GetMeasureUnitCoder()
        {
            return GetStringValue("MeasureUnit.Coder", "StandardItaly");
        }


        /// <summary>
        /// Writes frequency mode, cycle timing, instant-off type and device mask onto the given
        /// configuration from "Device." keys; keys that are not stored fall back to the literals
        /// below.
        /// </summary>
        public void FillDeviceConfiguration(FidoDeviceConfiguration configuration)
        {
            string freq = GetStringValue("Device.Frequency", "50hz");


            // The frequency text picks the mode by substring: "60" is checked before "16", and
            // anything else, including the "50hz" default, stays at 50 Hz. Example: "60Hz
            // include-ac-filter" gives the 60 Hz mode with the exclude-filter bit cleared.
            int freqValue = IFrequencyMask.FREQUENCY_50HZ;
            // A stored null Device.Frequency skips this block, leaving the plain 50 Hz value
            // without the exclude-filter bit.
            if (freq != null)
            {
                if (freq.Contains("60"))
                {
                    freqValue = IFrequencyMask.FREQUENCY_60HZ;
                }
                else if (freq.Contains("16"))
                {
                    freqValue = IFrequencyMask.FREQUENCY_16Hz_RALNOFEN;
                }

                // The exclude-filter bit is set first and removed only when the text, in any case,
                // contains "include-ac-filter", so exclusion is the default.
                freqValue = BitMaskUtility.setBitSet(IFrequencyMask.FREQUENCY_EXCLUDE_INTENSIVE_AC_FILTER, freqValue, true);
                
                if(freq.ToLower().Contains("include-ac-filter"))
                {
                    freqValue = BitMaskUtility.setBitSet(IFrequencyMask.FREQUENCY_EXCLUDE_INTENSIVE_AC_FILTER, freqValue, false);
                }
            }



            configuration.FrequencyMode = freqValue;
            configuration.CycleOn = GetIntegerValue("Device.CycleOn", 27);
            configuration.CycleOff = GetIntegerValue("Device.CycleOff", 3);
            configuration.InstantOffDefaultType = GetIntegerValue("Device.InstantOffDefaultType", 0);

            // Starts from the existing DeviceMask (0 when null) and passes each boolean setting
            // with its mask value through BitMaskUtility.setBitSet, so the result builds on the
            // bits the configuration already had.
            int val = configuration.DeviceMask ?? 0;
            val = BitMaskUtility.setBitSet(1, val, GetBooleanValue("Device.ActivateIOff24", false));
            val = BitMaskUtility.setBitSet(2, val, GetBooleanValue("Device.InstantOffConfigurable", false));
            val = BitMaskUtility.setBitSet(16, val, GetBooleanValue("Device.InvertedCouponOnCurrent", true));
            configuration.DeviceMask = val;
        }

        /// <summary>
        /// Copies activation timing and retry settings as integers and phone, APN and server
        /// entries as strings. Absent string keys become empty strings rather than null, though a
        /// stored null value still comes through as null; integer keys fall back through
        /// GetIntegerValue to the literals shown.
        /// </summary>
        public void FillModemConfiguration(FidoDeviceModemConfiguration modemConfiguration)
        {
            modemConfiguration.ActivationFrequency = GetIntegerValue("Device.ActivationFrequency", 86400);
            modemConfiguration.ActivationShortRetryCount = GetIntegerValue("Device.ActivationShortRetryCount", 2);
            modemConfiguration.ActivationShortRetryDelay = GetIntegerValue("Device.ActivationShortRetryDelay", 5);
            modemConfiguration.ActivationLongRetryCount = GetIntegerValue("Device.ActivationLongRetryCount", 2);
            modemConfiguration.ActivationLongRetryDelay = GetIntegerValue("Device.ActivationLongRetryDelay", 3600);
            modemConfiguration.ActivationMode = GetIntegerValue("Device.ActivationMode", -1);
            modemConfiguration.ActivationTimeout = GetIntegerValue("Device.ActivationTimeout", 3600);
            modemConfiguration.ActivationDynamicDelay = GetIntegerValue("Device.ActivationDynamicDelay", 120);
            modemConfiguration.ActivationDynamicModule = GetIntegerValue("Device.ActivationDynamicModule", 150);

            modemConfiguration.SmscPhone = GetStringValue("Device.SmscPhone", "");


            modemConfiguration.GsmPhone1 = GetStringValue("Device.GsmPhone1", "");
            modemConfiguration.GsmPhone2 = GetStringValue("Device.GsmPhone2", "");
            modemConfiguration.GsmPhone3 = GetStringValue("Device.GsmPhone3", "");
            modemConfiguration.PublicApnAddress = GetStringValue("Device.PublicApnAddress", "");
            modemConfiguration.PublicApnUsername = GetStringValue("Device.PublicApnUsername", "");
            modemConfiguration.PublicApnPassword = GetStringValue("Device.PublicApnPassword", "");
            modemConfiguration.PrivateApnAddress = GetStringValue("Device.PrivateApnAddress", "");
            modemConfiguration.PrivateApnUsername = GetStringValue("Device.PrivateApnUsername", "");
            modemConfiguration.PrivateApnPassword = GetStringValue("Device.PrivateApnPassword", "");

            modemConfiguration.PublicServer1 = GetStringValue("Device.PublicServer1", "");
            modemConfiguration.PublicServer2 = GetStringValue("Device.PublicServer2", "");
            modemConfiguration.PublicServer3 = GetStringValue("Device.PublicServer3", "");
            modemConfiguration.PrivateServer1 = GetStringValue("Device.PrivateServer1", "");
            modemConfiguration.PrivateServer2 = GetStringValue("Device.PrivateServer2", "");
            modemConfiguration.PrivateServer3 = GetStringValue("Device.PrivateServer3", "");

            modemConfiguration.UserPhone1 = GetStringValue("Device.UserPhone1", "");
            modemConfiguration.UserPhone2 = GetStringValue("Device.UserPhone2", "");
            modemConfiguration.UserPhone3 = GetStringValue("Device.UserPhone3", "");
            modemConfiguration.SmsPhone1 = GetStringValue("Device.SmsPhone1", "");
            modemConfiguration.SmsPhone2 = GetStringValue("Device.SmsPhone2", "");
            modemConfiguration.SmsPhone3 = GetStringValue("Device.SmsPhone3", "");
        }

        /// <summary>
        /// Reads a duration from a number with a unit letter: g for days, h for hours, m for
        /// minutes, s for seconds, in either case. A plain integer is taken as seconds. When
        /// several letters appear the smallest unit wins after all letters are removed, so "1h30m"
        /// becomes 130 minutes. Text without letters that is not an integer is read as h:m[:s] or
        /// h.m[.s], so "01:30" gives 1 hour 30 minutes.
        /// </summary>
        private TimeSpan? parseTimeSpan(object value)
        {
            if (value == null)
            {
                return default(TimeSpan?);
            }

            if (value is TimeSpan)
            {
                return (TimeSpan?)value;
            }

            string text = value.ToString();
            if (text == null || text.Trim().Length == 0)
            {
                return default(TimeSpan?);
            }

            // Letters are found anywhere in the text, not only at the end.
            bool day = text.Contains("g") || text.Contains("G");
            bool hour = text.Contains("h") || text.Contains("H");
            bool minute = text.Contains("m") || text.Contains("M");
            bool second = text.Contains("s") || text.Contains("S");

            // Text that int.Parse accepts outright, such as "45", is treated as seconds.
            if (parseInt(text, -1) != -1)
            {
                second = true;
            }

            // All unit letters are stripped before the number is parsed, so "90m" leaves "90"; a
            // number that still fails to parse becomes 0 through parseInt's default.
            text = text.Replace("g", "");
            text = text.Replace("G", "");
            text = text.Replace("h", "");
            text = text.Replace("H", "");
            text = text.Replace("m", "");
            text = text.Replace("M", "");
            text = text.Replace("s", "");
            text = text.Replace("S", "");

            TimeSpan? ts = default(TimeSpan?);

            if (second)
            {
                int i = parseInt(text, 0);
                ts = new TimeSpan(0, 0, i);
            }
            else if (minute)
            {
                int i = parseInt(text, 0);
                ts = new TimeSpan(0, i, 0);

            }
            else if (hour)
            {
                int i = parseInt(text, 0);
                ts = new TimeSpan(i, 0, 0);

            }
            else if (day)
            {
                int i = parseInt(text, 0);
                ts = new TimeSpan(i, 0, 0, 0);
            }

            // Reached when no unit was chosen above. The separator is '.' if the text contains
            // one, otherwise ':'; fewer than two parts leaves the result null.
            if (!ts.HasValue)
            {
                char c = ':';
                if (text.Contains("."))
                {
                    c = '.';
                }
                string[] arr = text.Split(c);

                // Each part falls back to 0 when not numeric, so "1:xx" gives 1 hour.
                if (arr.Length >= 2)
                {
                    int h = parseInt(arr[0], 0);
                    int m = parseInt(arr[1], 0);
                    int s = 0;

                    if (arr.Length >= 3)
                    {
                        s = parseInt(arr[2], 0);
                    }

                    ts = new TimeSpan(h, m, s);
                }
            }

            return ts;
        }

        /// <summary>
        /// Uses the same unit detection as parseTimeSpan, scales the number to a millisecond count
        /// for its unit and passes that to the DateTime(long) constructor. Null, blank, or
        /// unit-less non-integer text returns null.
        /// </summary>
        private DateTime? parseDateTime(object value)
        {
            if (value == null)
            {
                return default(DateTime?);
            }

            if (value is DateTime)
            {
                return (DateTime?)value;
            }

            string text = value.ToString();
            if (text == null || text.Trim().Length == 0)
            {
                return default(DateTime?);
            }

            bool day = text.Contains("g") || text.Contains("G");
            bool hour = text.Contains("h") || text.Contains("H");
            bool minute = text.Contains("m") || text.Contains("M");
            bool second = text.Contains("s") || text.Contains("S");

            if (parseInt(text, -1) != -1)
            {
                second = true;
            }

            text = text.Replace("g", "");
            text = text.Replace("G", "");
            text = text.Replace("h", "");
            text = text.Replace("H", "");
            text = text.Replace("m", "");
            text = text.Replace("M", "");
            text = text.Replace("s", "");
            text = text.Replace("S", "");

            DateTime? dt = default(DateTime?);

            if (second)
            {
                long v = parseInt(text, 0);
                v *= 1000;
                dt = new DateTime(v);
            }
            else if (minute)
            {
                long v = parseInt(text, 0);
                v *= 60 * 1000;
                dt = new DateTime(v);

            }
            else if (hour)
            {
                long v = parseInt(text, 0);
                v *= 60 * 60 * 1000;
                dt = new DateTime(v);

            }
            else if (day)
            {
                long v = parseInt(text, 0);
                v *= 24 * 60 * 60 * 1000;
                dt = new DateTime(v);
            }

            return dt;
        }

        /// <summary>
        /// Wraps int.Parse and returns defaultvalue on any exception, which covers null,
        /// non-numeric and out-of-range text; callers pass -1 to detect "not an integer" and 0 to
        /// default to zero.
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

        

    }
}
