/*
 * Defines the MIWI-readiness codes of a manifest and two views of them. VALUES holds the five
 * general codes 0 to 4. G4O_VALUES holds the three codes offered for G4-O: MIWI, BLE_BRIDGE and
 * ONLY_BRIDGE. Values and G4OValues turn each array into a new list of ManifestValue pairs in
 * array order. getText and getG4OText both know all six codes but label two of them differently.
 */
using System.Collections.Generic;
using GalviNia.utility;

namespace GalviNia.message.id
{
    public sealed class IManifestMiwiReady
    {
        public readonly static int[] VALUES = new int[]
        {
            NO_MIWI,
            MIWI,
            BLE_BRIDGE,
            SNODE,
            VCTRL
        };

        /// <summary>
        /// ONLY_BRIDGE (5) appears only in this list, and NO_MIWI, SNODE and VCTRL are left out of
        /// it.
        /// </summary>
        public readonly static int[] G4O_VALUES = new int[]
        {
            MIWI,
            BLE_BRIDGE,
            ONLY_BRIDGE
        };

        public const int NO_MIWI = 0x00;
        public const int MIWI = 0x01;
        public const int BLE_BRIDGE = 0x02;
        public const int SNODE = 0x03;
        public const int VCTRL = 0x04;
        public const int ONLY_BRIDGE = 0x05;

        /// <summary>
        /// Returns an empty string for null or for codes outside 0 to 5. Code 5 has a label here
        /// even though Values never lists it.
        /// </summary>
        public static string getText(int? value)
        {
            string t = "";

            if (value != null)
            {
                switch (value)
                {
                    case NO_MIWI:
                        {
                            t = "NO_MIWI";
                            break;
                        }
                    case MIWI:
                        {
                            t = "MIWI";
                            break;
                        }
                    case BLE_BRIDGE:
                        {
                            t = "BLE_BRIDGE";
                            break;
                        }
                    case SNODE:
                        {
                            t = "SNODE";
                            break;
                        }
                    case VCTRL:
                        {
                            t = "VCTRL";
                            break;
                        }
                    case ONLY_BRIDGE:
                        {
                            t = "ONLY_BRIDGE";
                            break;
                        }
                }
            }

            return t;
        }

        /// <summary>
        /// Differs from getText only for MIWI (1), shown as "NO_BRIDGE", and ONLY_BRIDGE (5), shown
        /// as "NO_MEASURE". G4OValues therefore reads NO_BRIDGE, BLE_BRIDGE, NO_MEASURE.
        /// </summary>
        public static string getG4OText(int? value)
        {
            string t = "";

            if (value != null)
            {
                switch (value)
                {
                    case NO_MIWI:
                        {
                            t = "NO_MIWI";
                            break;
                        }
                    case MIWI:
                        {
                            t = "NO_BRIDGE";
                            break;
                        }
                    case BLE_BRIDGE:
                        {
                            t = "BLE_BRIDGE";
                            break;
                        }
                    case SNODE:
                        {
                            t = "SNODE";
                            break;
                        }
                    case VCTRL:
                        {
                            t = "VCTRL";
                            break;
                        }
                    case ONLY_BRIDGE:
                        {
                            t = "NO_MEASURE";
                            break;
                        }
                }
            }

            return t;
        }

        public static IList<ManifestValue> Values
        {
            get
            {
                IList<ManifestValue> l = new List<ManifestValue>(VALUES.Length);
                for (int i = 0; i < VALUES.Length; ++i)
                {
                    int val = VALUES[i];
                    ManifestValue mv = new ManifestValue(val, getText(val));
                    l.Add(mv);
                }

                return l;
            }
        }

        public static IList<ManifestValue> G4OValues
        {
            get
            {
                IList<ManifestValue> l = new List<ManifestValue>(G4O_VALUES.Length);
                for (int i = 0; i < G4O_VALUES.Length; ++i)
                {
                    int val = G4O_VALUES[i];
                    ManifestValue mv = new ManifestValue(val, getG4OText(val));
                    l.Add(mv);
                }

                return l;
            }
        }

        public static bool isVCTRL(int? value)
        {
            // The literal 0x04 is VCTRL, and the explicit check makes null return false.
            return value != null && value == 0x04;
        }
    }
}
