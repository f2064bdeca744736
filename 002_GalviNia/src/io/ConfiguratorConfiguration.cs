/*
 * Turns one case's configuration properties into a DeviceConfiguration wrapped in a
 * BinDeviceConfiguration, logging each setting it applies or rejects. getDeviceConfiguration reads
 * the keys in turn into a caller-supplied or newly created object. It hands the private and public
 * APN and server keys to getPrivateGprs and getPublicGprs. Absent or empty keys leave their fields
 * alone, and values that fail validation are logged as errors instead of being stored. A null
 * result tells the caller that nothing new was set.
 */
using System;
using TorneLor.utility;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.mask;
using GalviNia.utility;

namespace GalviNia.io
{
    internal class ConfiguratorConfiguration: CaseTemplate
    {
        /// <summary>
        /// Each key format goes through the base class lookups, which pass Key as the first format
        /// argument.
        /// </summary>
        private const string KEY_DEVICE_ID = "Configuration%s.ListDeviceID";
        private const string KEY_SMSC_PHONE = "Configuration%s.SmscPhone";
        private const string KEY_PRIVATE_APN_HOSTNAME = "Configuration%s.PrivateApnHostname";
        private const string KEY_PRIVATE_APN_USERNAME = "Configuration%s.PrivateApnUsername";
        private const string KEY_PRIVATE_APN_PASSWORD = "Configuration%s.PrivateApnPassword";
        private const string KEY_PRIVATE_SERVERS = "Configuration%s.PrivateServers";
        private const string KEY_PUBLIC_APN_HOSTNAME = "Configuration%s.PublicApnHostname";
        private const string KEY_PUBLIC_APN_USERNAME = "Configuration%s.PublicApnUsername";
        private const string KEY_PUBLIC_APN_PASSWORD = "Configuration%s.PublicApnPassword";
        private const string KEY_PUBLIC_SERVERS = "Configuration%s.PublicServers";
        private const string KEY_SMS_PHONES = "Configuration%s.SmsPhones";
        private const string KEY_ELRAREX_SQ = "Configuration%s.ElrarexSQ";
        private const string KEY_USER_PHONES = "Configuration%s.UserPhones";
        private const string KEY_ACTIVATION_DYNAMIC_DELAY = "Configuration%s.ActivationDynamicDelay";
        private const string KEY_ACTIVATION_DYNAMIC_MODULE = "Configuration%s.ActivationDynamicModule";
        private const string KEY_FREQUENCY_MODE = "Configuration%s.FrequencyMode";
        private const string KEY_ACTIVATION_MODE = "Configuration%s.ActivationMode";
        //costanti per la detailizzazione dell'smsc-phone
        static readonly string TIM_SMSC = "+393359609600";
        static readonly string WIND_SMSC = "+393205858500";
        static readonly string OMNITEL_SMSC = "+393492000200";
        static readonly string MOVISTAR_SMSC = "+34609090909";
        
        public ConfiguratorConfiguration(int? key,FilePropertiesExt properties) : base(key,properties)
        {
        }

        /// <summary>
        /// Supplies the device-ID list format that exist and match resolve.
        /// </summary>
        public override string KeyDeviceID 
        {
            get { return KEY_DEVICE_ID; }
        }

        /// <summary>
        /// When output already has a Configuration, the result is output even if no key is set; a
        /// freshly created object is returned only when some setting was applied. Any exception
        /// logs the case Key and returns null, though fields already written remain on a supplied
        /// object.
        /// </summary>
        public BinDeviceConfiguration getDeviceConfiguration(Logger logger, BinDeviceConfiguration thisConfiguration, BinDeviceConfiguration output) {
            // Reset to false below when output or its Configuration had to be created here.
            bool has_something = true;
            if (output==null || output.Configuration==null) {
                if (output==null) output = new BinDeviceConfiguration();
                if (output.Configuration==null) output.Configuration = new DeviceConfiguration();
                has_something = false;
            }
            DeviceConfiguration conf = output.Configuration;

            try {
                string text;
                text = getStringKey(KEY_SMSC_PHONE);
                if (text!=null && text.Length>0) {
                    // Uppercased before matching, so "tim" also selects the TIM number. Names are
                    // tested in the order TIM, OMNITEL, WIND, MOVISTAR, and text naming none of
                    // them is stored uppercased as given.
                    text = text.ToUpper();
                    if (text.Contains("TIM")) text = TIM_SMSC;
                    else if (text.Contains("OMNITEL")) text = OMNITEL_SMSC;
                    else if (text.Contains("WIND")) text = WIND_SMSC;
                    else if (text.Contains("MOVISTAR")) text = MOVISTAR_SMSC;
                    logger.info("SETTING SMSC-PHONE AS \"" + text + "\"", text);
                    conf.SmscPhone = text;
                    has_something=true;
                }
                text = getStringKey("Configuration%s.GsmPhones");
                if (text!=null && text.Length>0) {
                    logger.info("SETTING GSM-PHONES AS \"" + text + "\"", text);
                    conf.GsmPhones = text;
                    has_something=true;
                }
                text = getStringKey(KEY_SMS_PHONES);
                if (text!=null && text.Length>0) {
                    logger.info("SETTING SMS-PHONES AS \"" + text + "\"", text);
                    conf.SmsPhones = text;
                    has_something=true;
                }
                // ElrarexSQ is stored in UsageMask as 1 or 0. An unrecognised value leaves
                // UsageMask untouched.
                bool? enabled = getBooleanKey(KEY_ELRAREX_SQ);
                if (enabled!=null) {
                    var status = (enabled.Value)? "ENABLED":"DISABLED";
                    logger.info("SETTING ELRAREX-SQ AS " + status, status);
                    int? value = new int?((enabled.Value)? 1: 0);
                    conf.UsageMask = value;
                    has_something = true;
                }
                text = getStringKey(KEY_USER_PHONES);
                if (text!=null && text.Length>0) {
                    logger.info("SETTING USER-PHONES AS \"" + text + "\"", text);
                    conf.UserPhones = text;
                    has_something = true;
                }
                // Each GPRS helper reports whether it found its servers key or its APN hostname
                // key; it writes its own fields itself.
                if (getPrivateGprs(conf, logger)) {
                    logger.info("SETTING PRIVATE GPRS CONFIGURATION AS PREVIOUS");
                    has_something = true;
                }
                if (getPublicGprs(conf, logger)) {
                    logger.info("SETTING PUBLIC GPRS CONFIGURATION AS PREVIOUS");
                    has_something = true;
                }
                text = getStringKey(KEY_ACTIVATION_DYNAMIC_DELAY);
                if (text!=null && text.Length>0) {
                    // Needs a unit suffix handled by getSeconds, e.g. "5m" gives 300 seconds.
                    // Unreadable text gets the -1 default, so, like zero or a negative value, it
                    // is logged as a mismatch and not stored.
                    int value = getSeconds(text, 0, -1).Value;
                    if (value<=0) {
                        logger.error("RECOGNIZED MISMATCHED ACTIVATION-DYNAMIC-DELAY OF " + value + " SECONDS", value);
                    } else {
                        logger.info("SETTING ACTIVATION-DYNAMIC-DELAY AS \"" + value + "\" SECONDS", value);
                        conf.ActivationDynamicDelay = value;
                        has_something = true;
                    }
                }
                text = getStringKey(KEY_ACTIVATION_DYNAMIC_MODULE);
                if (text!=null && text.Length>0) {
                    // A plain integer: unparsable text becomes -1 and is rejected, like zero or a
                    // negative value.
                    int value = parseInt(text, -1);
                    if (value<=0) {
                        logger.error("RECOGNIZED MISMATCHED ACTIVATION-DYNAMIC-MODULE OF " + value + " DEVICE-WINDOW", value);
                    } else {
                        logger.info("SETTING ACTIVATION-DYNAMIC-MODULE AS \"" + value + "\" DEVICE-WINDOW", value);
                        conf.ActivationDynamicModule = value;
                        has_something = true;
                    }
                }
                text = getStringKey(KEY_FREQUENCY_MODE);
                if (text!=null && text.Length>0) {
                    // Substrings are tested in the order 50, 60, 16, and the first match wins:
                    // "60Hz" selects 60 Hz, while text containing both "50" and "60" selects 50
                    // Hz.
                    bool is50Hz = text.Contains("50");
                    bool is60Hz = text.Contains("60");
                    bool is16Hz = text.Contains("16");
                    int? value = null;
                    if (is50Hz) {
                        logger.info("SETTING FREQUENCY-MODE AS 50Hz");
                        value = IFrequencyMask.FREQUENCY_50HZ;
                        has_something = true;
                    } else if (is60Hz) {
                        logger.info("SETTING FREQUENCY-MODE AS 60Hz");
                        value = IFrequencyMask.FREQUENCY_60HZ;
                        has_something = true;
                    } else if (is16Hz) {
                        logger.info("SETTING FREQUENCY-MODE AS 16Hz (TRANSITGAS MODE)");
                        value = IFrequencyMask.FREQUENCY_16Hz_TRANISTGAS;
                        has_something = true;
                    } else {
                        logger.error("RECOGNIZED MISMATCHED FREQUENCY-MODE \"" + text + "\"", text);
                    }
                    if (value!=null) {
                        // A case-insensitive flag in the same text, merged into the chosen code
                        // through BitMaskUtility.setBitSet with
                        // FREQUENCY_EXCLUDE_INTENSIVE_AC_FILTER.
                        if (text.ToLower().Contains("exclude-iac-filter")) {
                            value = BitMaskUtility.setBitSet(IFrequencyMask.FREQUENCY_EXCLUDE_INTENSIVE_AC_FILTER, value.Value, true);
                        }
                        // Unrecognised text leaves value null, so FrequencyMode stays untouched.
                        conf.FrequencyMode = value;
                    }
                }
                text = getStringKey(KEY_ACTIVATION_MODE);
                if (text!=null && text.Length>0) {
                    // Unparsable text gives 0, which is rejected as a mismatch.
                    var value = parseInt(text,0);
                    if (value==0) {
                        logger.error("RECOGNIZED MISMATCHED ACTIVATION-MODE OF " + value, value);
                    } else if (!BitMaskUtility.areBitsSet(IActivationMode.MODE_GPRS, value)) {
                        logger.error("RECOGNIZED DISABLED GPRS ACTIVATION-MODE OF " + value, value);
                    } else {
                        // The low 16 bits in binary, used only for the log; 5 prints as 0b101.
                        var binary = Convert.ToString(value & 0xffff,2);
                        logger.info("SETTING ACTIVATION-MODE AS \"" + value + "\" = 0b" + binary + "  ", value, binary);
                        conf.ActivationMode = value;
                        has_something = true;
                    }
                }
            } catch (Exception ex) {
                logger.exception(ex);
                logger.error("ERRORS GETTING DEVICE CONFIGURATION ON CASE " + this.Key, this.Key);
                has_something = false;
            }

            if (!has_something) output = null; // null value mean (not changed) / (nothing new)
            
            return output;
        }

        /// <summary>
        /// Applies the servers key first when it is non-blank. A non-blank hostname of off, false
        /// or disabled (case-insensitive, untrimmed) then clears the address, username, password
        /// and servers, overriding any servers just set. Any other hostname is stored, with
        /// username and password defaulting to "". Returns true when either key was present.
        /// </summary>
        bool getPrivateGprs(DeviceConfiguration configuration, Logger logger)
        {
            bool has_something = false;
            string text = getStringKey(KEY_PRIVATE_APN_HOSTNAME);
            string text2 = getStringKey(KEY_PRIVATE_APN_USERNAME);
            string text3 = getStringKey(KEY_PRIVATE_APN_PASSWORD);
            string text4 = getStringKey(KEY_PRIVATE_SERVERS);
            if (text4!=null && text4.Trim().Length>0) {
                logger.info("SETTING PRIVATE SERVERS AS \"" + text4 + "\"", text4);
                configuration.PrivateServers = text4;
                has_something = true;
            }
            if (text!=null && text.Trim().Length>0) {
                if (text2==null) text2 = "";
                if (text3==null) text3 = "";
                string text5 = text.ToLower();
                if (text5.Equals("off") || text5.Equals("false") || text5.Equals("disabled")) {
                    configuration.PrivateApnAddress = "";
                    configuration.PrivateApnPassword = "";
                    configuration.PrivateApnUsername = "";
                    configuration.PrivateServers = "";
                    logger.info("DISABLING PRIVATE GPRS!");
                } else {
                    configuration.PrivateApnAddress = text;
                    configuration.PrivateApnUsername = text2;
                    configuration.PrivateApnPassword = text3;
                    logger.info("ENABLING PRIVATE GPRS ON");
                    logger.info("> APN AS \"" + text + "\"", text);
                    logger.info("> USERNAME AS \"" + text2 + "\"", text2);
                    // Logs only whether a password exists: "******" when it is non-empty, empty
                    // quotes otherwise.
                    logger.info("> PASSWORD AS \"" + (text3.Length>0 ? "******" : "") + "\"");
                }
                has_something = true;
            }
            return has_something;
        }

        /// <summary>
        /// Same steps as getPrivateGprs, applied to the public APN keys and the public address,
        /// credential and server fields.
        /// </summary>
        bool getPublicGprs(DeviceConfiguration configuration, Logger logger)
        {
            bool has_something = false;
            string text = getStringKey(KEY_PUBLIC_APN_HOSTNAME);
            string text2 = getStringKey(KEY_PUBLIC_APN_USERNAME);
            string text3 = getStringKey(KEY_PUBLIC_APN_PASSWORD);
            string text4 = getStringKey(KEY_PUBLIC_SERVERS);
            if (text4!=null && text4.Trim().Length>0) {
                logger.info("SETTING PUBLIC SERVERS AS \"" + text4 + "\"", text4);
                configuration.PublicServers = text4;
                has_something = true;
            }
            if (text!=null && text.Trim().Length>0) {
                if (text2==null) text2 = "";
                if (text3==null) text3 = "";
                string text5 = text.ToLower();
                if (text5.Equals("off") || text5.Equals("false") || text5.Equals("disabled")) {
                    configuration.PublicApnAddress = "";
                    configuration.PublicApnPassword = "";
                    configuration.PublicApnUsername = "";
                    configuration.PublicServers = "";
                    logger.info("DISABLING PUBLIC GPRS!");
                } else {
                    configuration.PublicApnAddress = text;
                    configuration.PublicApnUsername = text2;
                    configuration.PublicApnPassword = text3;
                    logger.info("ENABLING PUBLIC GPRS ON");
                    logger.info("> APN AS \"" + text + "\"", text);
                    logger.info("> USERNAME AS \"" + text2 + "\"", text2);
                    logger.info("> PASSWORD AS \"" + (text3.Length>0 ? "******" : "") + "\"");
                }
                has_something = true;
            }
            return has_something;
        }
    }
}
