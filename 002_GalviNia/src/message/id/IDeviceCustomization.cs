/*
 * Converts device customization codes between free text and numbers, and tests for the Dalranor
 * customization. parse walks an ordered chain of StringMatcher patterns and returns the code of
 * the first one that matches. Null, empty or unmatched text falls back to STANDARD (0).
 * getCustomizationText goes the other way, giving "STANDARD" for 0 and "-" for null or any code
 * outside 0 to 9. IDeviceVersion uses isDalranorCustomization for its on-off configuration and
 * five-channel checks.
 */
using TorneLor.matcher;

namespace GalviNia.message.id
{
    public sealed class IDeviceCustomization
    {
        /// <summary>
        /// Code 0 is both the fallback of parse and a named value with its own label.
        /// </summary>
        public const int DEVICE_CUSTOMIZATION_STANDARD = 0x00;
        public const int DEVICE_CUSTOMIZATION_G2P_CYDEVEX_SPAIN = 0x01;
        public const int DEVICE_CUSTOMIZATION_G2P_CYDEVEX_COLOMBIA = 0x02;
        public const int DEVICE_CUSTOMIZATION_G2P_BRIVIREN_UDINE = 0x03;
        public const int DEVICE_CUSTOMIZATION_G2P_FENNENIA = 0x04;
        public const int DEVICE_CUSTOMIZATION_G2D_GARRITIX = 0x05;
        public const int DEVICE_CUSTOMIZATION_G2D_IXTEFEN = 0x06;
        public const int DEVICE_CUSTOMIZATION_G2P_DORRAVEX = 0x07;
        public const int DEVICE_CUSTOMIZATION_G2D_DALRANOR = 0x08;
        public const int DEVICE_CUSTOMIZATION_G2P_GARDAREL = 0x09;

        public static int parse(string text)
        {
            int d = DEVICE_CUSTOMIZATION_STANDARD;

            // The Spain pattern is tried before the Colombia one, and so on down the chain. A text
            // that matches several patterns gets the code of the earliest one.
            if (text != null && text.Length > 0)
            {
                if (new StringMatcher("CYDEVEX*SPAIN").match(text, true))
                {
                    d = DEVICE_CUSTOMIZATION_G2P_CYDEVEX_SPAIN;
                }
                else if (new StringMatcher("CYDEVEX*COLOMBIA").match(text, true))
                {
                    d = DEVICE_CUSTOMIZATION_G2P_CYDEVEX_COLOMBIA;
                }
                else if (new StringMatcher("BRIVIREN*UDINE").match(text, true))
                {
                    d = DEVICE_CUSTOMIZATION_G2P_BRIVIREN_UDINE;
                }
                else if (new StringMatcher("FENNENIA").match(text, true))
                {
                    d = DEVICE_CUSTOMIZATION_G2P_FENNENIA;
                }
                else if (new StringMatcher("GARRITIX").match(text, true))
                {
                    d = DEVICE_CUSTOMIZATION_G2D_GARRITIX;
                }
                else if (new StringMatcher("IXTEFEN").match(text, true))
                {
                    d = DEVICE_CUSTOMIZATION_G2D_IXTEFEN;
                }
                else if (new StringMatcher("TEA*").match(text, true))
                {
                    // The "TEA*" pattern selects code 7, which getCustomizationText labels
                    // "DORRAVEX".
                    d = DEVICE_CUSTOMIZATION_G2P_DORRAVEX;
                }
                else if (new StringMatcher("DALRANOR").match(text, true))
                {
                    d = DEVICE_CUSTOMIZATION_G2D_DALRANOR;
                }
                else if (new StringMatcher("GARDAREL").match(text, true))
                {
                    d = DEVICE_CUSTOMIZATION_G2P_GARDAREL;
                }
            }

            return d;
        }

        public static string getCustomizationText(int? deviceCustomization)
        {
            string t = "-";

            if (deviceCustomization != null)
            {
                switch (deviceCustomization)
                {
                    case DEVICE_CUSTOMIZATION_STANDARD:
                        {
                            t = "STANDARD";
                            break;
                        }
                    case DEVICE_CUSTOMIZATION_G2P_CYDEVEX_SPAIN:
                        {
                            t = "CYDEVEX_SPAIN";
                            break;
                        }
                    case DEVICE_CUSTOMIZATION_G2P_CYDEVEX_COLOMBIA:
                        {
                            t = "CYDEVEX_COLOMBIA";
                            break;
                        }
                    case DEVICE_CUSTOMIZATION_G2P_BRIVIREN_UDINE:
                        {
                            t = "BRIVIREN_UDINE";
                            break;
                        }
                    case DEVICE_CUSTOMIZATION_G2P_FENNENIA:
                        {
                            t = "FENNENIA";
                            break;
                        }
                    case DEVICE_CUSTOMIZATION_G2D_GARRITIX:
                        {
                            t = "GARRITIX";
                            break;
                        }
                    case DEVICE_CUSTOMIZATION_G2D_IXTEFEN:
                        {
                            t = "IXTEFEN";
                            break;
                        }
                    case DEVICE_CUSTOMIZATION_G2P_DORRAVEX:
                        {
                            t = "DORRAVEX";
                            break;
                        }
                    case DEVICE_CUSTOMIZATION_G2D_DALRANOR:
                        {
                            t = "DALRANOR";
                            break;
                        }
                    case DEVICE_CUSTOMIZATION_G2P_GARDAREL:
                        {
                            t = "GARDAREL";
                            break;
                        }
                }
            }

            return t;
        }

        public static bool isDalranorCustomization(int? deviceCustomization)
        {
            // HasValue guards the Value read, so null returns false and only code 8 returns true.
            return deviceCustomization.HasValue && deviceCustomization.Value == DEVICE_CUSTOMIZATION_G2D_DALRANOR;
        }
    }
}
