/*
 * Maps numeric device class codes to display labels and back, and answers class questions for the
 * rest of the message code. getText and parse convert between a code and its label. getDeviceLabel
 * builds a compact name from the class and the device ID. The is* and has* predicates test a
 * nullable code against fixed sets of classes. Two predicates read the device ID range instead,
 * and getRealDeviceClass uses one of them to report a G2-D whose ID is in 20000 to 29999 as G3-D.
 * Nullable arguments go through lifted operators, so a null code or ID fails each equality and
 * range test; methods that treat null differently do so explicitly.
 */
using TorneLor.matcher;
using System;

namespace GalviNia.message.id
{
    public sealed class IDeviceClass
    {
        /// <summary>
        /// Code 0 has no label in getText and counts as out of range in isOutOfRange, yet
        /// isClassicElrarex and isG2CElrarexNoIBK accept it just as they accept G2-C.
        /// </summary>
        public const int DEVICE_CLASS_UNKNOWN = 0x00;

        public const int DEVICE_CLASS_G2_C = 0x01;
        public const int DEVICE_CLASS_G2_D = 0x02;
        public const int DEVICE_CLASS_G2_P = 0x03;
        public const int DEVICE_CLASS_G2_O = 0x04;
        public const int DEVICE_CLASS_G2_IBK = 0x05;
        public const int DEVICE_CLASS_G2_VREF = 0x06;
        public const int DEVICE_CLASS_GOLEM = 0x07;
        public const int DEVICE_CLASS_G3_P = 0x08;
        public const int DEVICE_CLASS_G3_D = 0x09;
        public const int DEVICE_CLASS_G4_O = 0x0A;
        public const int DEVICE_CLASS_G4_E = 0x0B;
        public const int DEVICE_CLASS_G4_C = 0x0C;
        public const int DEVICE_CLASS_G4_P = 0x0D;

        /// <summary>
        /// Fixed groups of class codes that callers can test for membership; G2-VREF and GOLEM are
        /// in none of the three groups.
        /// </summary>
        public static readonly int[] TLC_DEVICES = new int[] {
			DEVICE_CLASS_G2_C,
			DEVICE_CLASS_G2_D,
			DEVICE_CLASS_G2_IBK,
			DEVICE_CLASS_G3_D,
			DEVICE_CLASS_G4_E,
			DEVICE_CLASS_G4_C
		};

        /// <summary>
        /// Holds G2-O and G4-O; of these two, hasModem returns false only for G2-O.
        /// </summary>
        public static readonly int[] OP_DEVICES = new int[] {
			DEVICE_CLASS_G2_O,
			DEVICE_CLASS_G4_O
		};

        /// <summary>
        /// Holds the same three classes that isPressureDeviceClass accepts, while isPressureElrarex
        /// accepts only G2-P.
        /// </summary>
        public static readonly int[] PRESSURE_DEVICES = new int[] {
			DEVICE_CLASS_G2_P,
			DEVICE_CLASS_G3_P,
			DEVICE_CLASS_G4_P
		};

        /// <summary>
        /// Returns the dash-separated label for a known code, and "-" for null, for 0 and for any
        /// code outside 1 to 13; for example, 0x0B gives "G4-E".
        /// </summary>
        public static string getText(int? deviceClass)
        {
            string t = "-";

            if (deviceClass != null)
            {
                switch (deviceClass)
                {
                    case DEVICE_CLASS_G2_C:
                        {
                            t = "G2-C";
                            break;
                        }
                    case DEVICE_CLASS_G2_D:
                        {
                            t = "G2-D";
                            break;
                        }
                    case DEVICE_CLASS_G2_P:
                        {
                            t = "G2-P";
                            break;
                        }
                    case DEVICE_CLASS_G2_O:
                        {
                            t = "G2-O";
                            break;
                        }
                    case DEVICE_CLASS_G2_IBK:
                        {
                            t = "G2-IBK";
                            break;
                        }
                    case DEVICE_CLASS_G2_VREF:
                        {
                            t = "G2-VREF";
                            break;
                        }
                    case DEVICE_CLASS_GOLEM:
                        {
                            t = "GOLEM";
                            break;
                        }
                    case DEVICE_CLASS_G3_P:
                        {
                            t = "G3-P";
                            break;
                        }
                    case DEVICE_CLASS_G3_D:
                        {
                            t = "G3-D";
                            break;
                        }
                    case DEVICE_CLASS_G4_O:
                        {
                            t = "G4-O";
                            break;
                        }
                    case DEVICE_CLASS_G4_E:
                        {
                            t = "G4-E";
                            break;
                        }
                    case DEVICE_CLASS_G4_C:
                        {
                            t = "G4-C";
                            break;
                        }
                    case DEVICE_CLASS_G4_P:
                        {
                            t = "G4-P";
                            break;
                        }
                }
            }

            return t;
        }

        /// <summary>
        /// Tries the patterns in the order written and keeps the first match, so a text that
        /// matches several patterns gets the earlier class. Null, empty or unmatched text yields
        /// G2-C. There is no pattern for G2-C itself, and 0 is never returned.
        /// </summary>
        public static int parse(string text)
        {
            int d = DEVICE_CLASS_G2_C;

            if (text != null && text.Length > 0)
            {
                if (new StringMatcher("G2*D").match(text, true))
                {
                    d = DEVICE_CLASS_G2_D;
                }
                else if (new StringMatcher("G2*P").match(text, true))
                {
                    d = DEVICE_CLASS_G2_P;
                }
                else if (new StringMatcher("G2*O").match(text, true))
                {
                    d = DEVICE_CLASS_G2_O;
                }
                else if (new StringMatcher("G2*IBK").match(text, true))
                {
                    d = DEVICE_CLASS_G2_IBK;
                }
                else if (new StringMatcher("G2*VREF").match(text, true))
                {
                    d = DEVICE_CLASS_G2_VREF;
                }
                else if (new StringMatcher("GOLEM").match(text, true))
                {
                    d = DEVICE_CLASS_GOLEM;
                }
                else if (new StringMatcher("G3*P").match(text, true))
                {
                    d = DEVICE_CLASS_G3_P;
                }
                else if (new StringMatcher("G3*D").match(text, true))
                {
                    d = DEVICE_CLASS_G3_D;
                }
                else if (new StringMatcher("G4*O").match(text, true))
                {
                    d = DEVICE_CLASS_G4_O;
                }
                else if (new StringMatcher("G4*E").match(text, true))
                {
                    d = DEVICE_CLASS_G4_E;
                }
                else if (new StringMatcher("G4*C").match(text, true))
                {
                    d = DEVICE_CLASS_G4_C;
                }
                else if (new StringMatcher("G4*P").match(text, true))
                {
                    d = DEVICE_CLASS_G4_P;
                }
            }

            return d;
        }

        public static string getDeviceLabel(int? deviceClass, int? deviceID)
        {
            // Drops the dash from the class label and appends the ID, so class 0x05 with ID 1234
            // gives "G2IBK-1234". An unknown class gets "-" from getText, which Replace empties,
            // so the result is "-1234". A null ID adds nothing after the dash.
            return getText(deviceClass).Replace("-", "") + "-" + deviceID;
        }

        public static bool isClassicElrarex(int? deviceClass)
        {
            bool ret = false;

            // Null and code 0 count as a classic G2-C here.
            if (deviceClass == null ||
                deviceClass == DEVICE_CLASS_UNKNOWN ||
                deviceClass == DEVICE_CLASS_G2_C ||
                deviceClass == DEVICE_CLASS_G2_IBK)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Same as isClassicElrarex but without the IBK class.
        /// </summary>
        public static bool isG2CElrarexNoIBK(int? deviceClass)
        {
            bool ret = false;

            if (deviceClass == null ||
                deviceClass == DEVICE_CLASS_UNKNOWN ||
                deviceClass == DEVICE_CLASS_G2_C)
            {
                ret = true;
            }

            return ret;
        }

        public static bool isPressureElrarex(int? deviceClass)
        {
            bool ret = false;

            if (deviceClass == DEVICE_CLASS_G2_P)
            {
                ret = true;
            }

            return ret;
        }

        public static bool isIbkElrarex(int? deviceClass)
        {
            bool ret = false;

            if (deviceClass == DEVICE_CLASS_G2_IBK)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// The upper bound is G4-P (0x0D), the highest class code that getText and parse know.
        /// </summary>
        public static bool isOutOfRange(int deviceClass)
        {
            // Takes a non-nullable code. 0 (unknown) and negative codes are out of range, 1 to 13
            // are in range, and 14 or more are out of range.
            return deviceClass < 0x01 || deviceClass > DEVICE_CLASS_G4_P;
        }

        public static bool hasModem(int? deviceClass)
        {
            // Every class has a modem except G2-O, including null and unknown codes.
            bool ret = true;

            if (deviceClass != null)
            {
                if (deviceClass == DEVICE_CLASS_G2_O)
                {
                    ret = false;
                }
            }

            return ret;
        }

        public static bool isPressureDeviceClass(int? deviceClass)
        {
            bool ret = false;

            switch (deviceClass)
            {
                case DEVICE_CLASS_G2_P:
                case DEVICE_CLASS_G3_P:
                case DEVICE_CLASS_G4_P:
                    {
                        ret = true;
                        break;
                    }
            }

            return ret;
        }

        public static bool isPressureDevice(int? deviceID)
        {
            bool ret = false;
            // Accepts IDs 30000 to 39999 inclusive, and a null ID returns false.
            // IDeviceIdentifier.isPressureDevice has no upper bound.
            if ((deviceID >= 30000) && (deviceID < 40000))
            {
                ret = true;
            }

            return ret;
        }

        public static bool isG3DDevice(int? deviceID)
        {
            bool ret = false;
            // Accepts IDs 20000 to 29999 inclusive, whatever the class code is.
            if ((deviceID >= 20000) && (deviceID < 30000))
            {
                ret = true;
            }

            return ret;
        }

        public static bool isG4ODevice(int? deviceClass)
        {
            bool ret = false;

            if (deviceClass == DEVICE_CLASS_G4_O)
            {
                ret = true;
            }

            return ret;
        }

        public static bool isG4E_G4C_Device(int? deviceClass)
        {
            bool ret = false;

            if (deviceClass == DEVICE_CLASS_G4_E ||
                deviceClass == DEVICE_CLASS_G4_C)
            {
                ret = true;
            }

            return ret;
        }

        public static bool isG3PDevice(int? deviceClass)
        {
            bool ret = false;

            if (deviceClass == DEVICE_CLASS_G3_P)
            {
                ret = true;
            }

            return ret;
        }

        public static bool isG4PDevice(int? deviceClass)
        {
            bool ret = false;

            if (deviceClass == DEVICE_CLASS_G4_P)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Only a G2-D code is ever rewritten. Class 0x02 with ID 21500 returns 0x09 (G3-D). Class
        /// 0x02 with ID 31000, and every other class including null, comes back unchanged.
        /// </summary>
        public static int? getRealDeviceClass(int? deviceClass, int? deviceID)
        {
            int? dc = deviceClass;
            if (deviceClass == DEVICE_CLASS_G2_D)
            {
                if (isG3DDevice(deviceID))
                {
                    dc = DEVICE_CLASS_G3_D;
                }
            }

            return dc;
        }
    }
}
