/*
 * Defines the power supply codes of a manifest: BATT (0), ALI (1) and SOLAR (2). getText labels
 * them, Values lists them as ManifestValue pairs in VALUES order, and isBattery decides whether a
 * code means battery power.
 */
using System.Collections.Generic;
using GalviNia.utility;

namespace GalviNia.message.id
{
    public sealed class IManifestPowerSupplyType
    {
        public readonly static int[] VALUES = new int[]
        {
            BATT,
            ALI,
            SOLAR
        };

        public const int BATT = 0x00;

        public const int ALI = 0x01;

        public const int SOLAR = 0x02;

        public static string getText(int? value)
        {
            string t = "";

            if (value != null)
            {
                switch (value)
                {
                    case BATT:
                        {
                            t = "BATT";
                            break;
                        }
                    case ALI:
                        {
                            t = "ALI";
                            break;
                        }
                    case SOLAR:
                        {
                            // SOLAR is labelled "SOL", not by its constant name.
                            t = "SOL";
                            break;
                        }
                }
            }

            return t;
        }

        public static bool isBattery(int? value)
        {
            // A missing code counts as battery, so null and 0 return true, while 1, 2 or any other
            // code returns false.
            return value == null || value == BATT;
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
    }
}
