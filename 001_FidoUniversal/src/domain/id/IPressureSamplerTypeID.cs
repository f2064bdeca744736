/*
 * Gives the pressure sampler types local aliases over the inherited IPressureSamplerType codes. It
 * turns a type into text in three ways: a short label of a prefix letter plus a zero-based index,
 * an export keyword, and a localized name from a resource array. Static predicates sort types into
 * polarity, scale-range and analog groups. areSameSampler compares two samplers by type and ID.
 * Because each alias equals an inherited constant, these switches work directly on the raw type
 * values that PressureSampler carries.
 */
using System;

using TorneLor.bundle;
using TorneLor.utility;
using FidoUniversal.domain.pressure;
using GalviNia.message.id;


namespace FidoUniversal.domain.id
{
    public sealed class IPressureSamplerTypeID : IPressureSamplerType
    {
        /// <summary>
        /// Alias names differ from the inherited names they stand for. For example,
        /// SAMPLER_PRESSURE is TYPE_TEMPERATURE and SAMPLER_PREALARM is TYPE_COUNTER.
        /// </summary>
        public const int SAMPLER_DEPRESSION = TYPE_CONTACT;
        public const int SAMPLER_PREALARM = TYPE_COUNTER;
        public const int SAMPLER_PRESSURE = TYPE_TEMPERATURE;
        public const int SAMPLER_SENSOR = TYPE_SENSOR;
        public const int SAMPLER_TRANSMITTER = TYPE_TRANSMITTER;
        public const int SAMPLER_CONTACT_T100 = TYPE_EXTRA;
        public const int SAMPLER_CONTACT_SENSOR = TYPE_CONTACT_SENSORS;
        public const int SAMPLER_INDUCTIVE = TYPE_INDUCTIVE_TRANSMITTER;
        public const int SAMPLER_CONTACT_TRANSMITTER = TYPE_CONTACT_TRANSMITTER;
        public const int SAMPLER_MECI = TYPE_CORRECTOR;
        public const int SAMPLER_GOLEM = TYPE_GOLEM;
        public const int SAMPLER_COMMON = TYPE_COMMON;

        /// <summary>
        /// Returns null for the T100 contact and MECI types. Any other type joins a prefix letter
        /// with samplerID minus one through StringUtility.format, so IDs are shown zero-based. For
        /// example, a transmitter with ID 3 passes the parts T and 2, and ID 0 would pass -1.
        /// Depression, prealarm and both contact kinds share D. Types without a letter, such as
        /// GOLEM and COMMON, keep an empty prefix.
        /// </summary>
        public static String getShortText(int type, int samplerID)
        {
            String result = null;
            switch (type)
            {
                case SAMPLER_CONTACT_T100:
                case SAMPLER_MECI:
                    break;
                default:
                    String prefix = "";
                    switch (type)
                    {
                        case SAMPLER_DEPRESSION:
                        case SAMPLER_PREALARM:
                        case SAMPLER_CONTACT_SENSOR:
                        case SAMPLER_CONTACT_TRANSMITTER:
                            prefix = "D";
                            break;
                        case SAMPLER_SENSOR:
                            prefix = "S";
                            break;
                        case SAMPLER_PRESSURE:
                            prefix = "P";
                            break;
                        case SAMPLER_TRANSMITTER:
                            prefix = "T";
                            break;
                        case SAMPLER_INDUCTIVE:
                            prefix = "I";
                            break;
                        default:
                            break;
                    }
                    result = StringUtility.format("%s%s", prefix, samplerID - 1);
                    break;
            }
            return result;
        }


        /// <summary>
        /// Delegates to getShortText for the T100 contact and MECI types; every other type goes
        /// through the keyword switch below.
        /// </summary>
        public static String getExportText(int type, int samplerID)
        {
            String result = null;
            if (type == SAMPLER_CONTACT_T100 || type == SAMPLER_MECI)
            {
                result = getShortText(type, samplerID);
            }
            else
            {
                // Keywords follow the inherited names, not the local aliases. Depression exports
                // as CONTACT, prealarm as COUNTER and pressure as TEMPERATURE. An unlisted type
                // leaves the result null.
                switch (type)
                {
                    case SAMPLER_CONTACT_SENSOR:
                        result = "CONTACT-SENSOR";
                        break;
                    case SAMPLER_CONTACT_TRANSMITTER:
                        result = "CONTACT-TRANSMITTER";
                        break;
                    case SAMPLER_INDUCTIVE:
                        result = "INDUCTIVE-TRANSMITTER";
                        break;
                    case SAMPLER_MECI:
                        result = "MECI";
                        break;
                    case SAMPLER_GOLEM:
                        result = "GOLEM";
                        break;
                    case SAMPLER_COMMON:
                        result = "COMMON";
                        break;
                    case SAMPLER_DEPRESSION:
                        result = "CONTACT";
                        break;
                    case SAMPLER_PREALARM:
                        result = "COUNTER";
                        break;
                    case SAMPLER_SENSOR:
                        result = "SENSOR";
                        break;
                    case SAMPLER_PRESSURE:
                        result = "TEMPERATURE";
                        break;
                    case SAMPLER_TRANSMITTER:
                        result = "TRANSMITTER";
                        break;
                    default:
                        break;
                }
            }
            return result;
        }


        /// <summary>
        /// An instance method, unlike the others here. It matches the two keywords that
        /// getExportText gives to depression and prealarm, ignoring case under the current culture.
        /// A null text throws, because Equals is called on it.
        /// </summary>
        public Boolean isDigitalExportedSampler(String text)
        {
            return (text.Equals("CONTACT", StringComparison.CurrentCultureIgnoreCase) ||
                    text.Equals("COUNTER", StringComparison.CurrentCultureIgnoreCase));
        }


        /// <summary>
        /// Reads the string array stored under the key IPressureSamplerType.IDX and picks one entry
        /// by a fixed position per type, from 0 to 9. The three contact kinds all share position 4.
        /// An unlisted type returns an empty string, not null. The array must hold the names in
        /// this order, and a shorter array throws for any type whose position falls outside it.
        /// </summary>
        public static String getSamplerTypeName(int type, IResourceBundleContext language)
        {
            String result = "";
            String[] types = language.getStringArray("IPressureSamplerType.IDX");
            int typeIndex = -1;
            switch (type)
            {
                case SAMPLER_SENSOR:
                    typeIndex = 0;
                    break;
                case SAMPLER_PRESSURE:
                    typeIndex = 1;
                    break;
                case SAMPLER_TRANSMITTER:
                    typeIndex = 2;
                    break;
                case SAMPLER_INDUCTIVE:
                    typeIndex = 3;
                    break;
                case SAMPLER_DEPRESSION:
                case SAMPLER_CONTACT_SENSOR:
                case SAMPLER_CONTACT_TRANSMITTER:
                    typeIndex = 4;
                    break;
                case SAMPLER_PREALARM:
                    typeIndex = 5;
                    break;
                case SAMPLER_CONTACT_T100:
                    typeIndex = 6;
                    break;
                case SAMPLER_MECI:
                    typeIndex = 7;
                    break;
                case SAMPLER_GOLEM:
                    typeIndex = 8;
                    break;
                case SAMPLER_COMMON:
                    typeIndex = 9;
                    break;
                default:
                    break;
            }
            if (typeIndex > -1)
            {
                result = types[typeIndex];
            }
            return result;
        }


        /// <summary>
        /// True for depression, both contact kinds and inductive; null and every other type give
        /// false.
        /// </summary>
        public static Boolean isPolaritySampler(int? type)
        {
            Boolean isT100 = false;
            if (type != null)
            {
                switch (type.Value)
                {
                    case SAMPLER_DEPRESSION:
                    case SAMPLER_CONTACT_SENSOR:
                    case SAMPLER_CONTACT_TRANSMITTER:
                    case SAMPLER_INDUCTIVE:
                        isT100 = true;
                        break;
                    default:
                        break;
                }
            }
            return isT100;
        }

        
        /// <summary>
        /// True only for transmitter and inductive; null gives false. Inductive also belongs to the
        /// polarity group.
        /// </summary>
        public static Boolean isScaleRangeSamnpler(int? type)
        {
            Boolean isScaleSampler = false;
            if (type != null)
            {
                switch (type.Value)
                {
                    case SAMPLER_TRANSMITTER:
                    case SAMPLER_INDUCTIVE:
                        isScaleSampler = true;
                        break;
                    default:
                        break;
                }
            }
            return isScaleSampler;
        }


        /// <summary>
        /// True only for sensor, pressure and transmitter; null gives false. Transmitter is in this
        /// group and the scale-range group, while inductive is only in the latter.
        /// </summary>
        public static Boolean isRealAnalogSamnpler(int? type)
        {
            Boolean isAnalog = false;
            if (type != null)
            {
                switch (type.Value)
                {
                    case SAMPLER_SENSOR:
                    case SAMPLER_PRESSURE:
                    case SAMPLER_TRANSMITTER:
                        isAnalog = true;
                        break;
                    default:
                        break;
                }
            }
            return isAnalog;
        }


        /// <summary>
        /// Two nulls count as the same sampler; one null against one non-null does not. A missing
        /// type becomes -1 on both sides, so two untyped samplers with equal IDs match.
        /// </summary>
        public static Boolean areSameSampler(PressureSampler sampler, PressureSampler compare)
        {
            Boolean areEquals = sampler == null && compare == null;
            if (!areEquals && sampler != null && compare != null)
            {
                int type = sampler.Type.HasValue ? sampler.Type.Value : -1;
                int compareType = compare.Type.HasValue ? compare.Type.Value : -1;
                areEquals = areSameSampler(type, sampler.PressureSamplerID, compareType, compare.PressureSamplerID);
            }
            return areEquals;
        }


        /// <summary>
        /// Both checks go through CompareUtility.areEquals. Its handling of two null IDs decides
        /// whether samplers without an ID match.
        /// </summary>
        public static Boolean areSameSampler(int type, int? samplerID, int compareType, int? compareSamplerID)
        {
            return CompareUtility.areEquals(samplerID, compareSamplerID) &&
                   CompareUtility.areEquals(type, compareType);
        }
    }
}
