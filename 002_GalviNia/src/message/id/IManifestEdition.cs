/*
 * Defines the manifest edition codes, FULL (0) and LITE (1), and their labels. Values returns a
 * new list on each read, pairing each code in VALUES with its getText label in array order.
 */
using System.Collections.Generic;
using GalviNia.utility;

namespace GalviNia.message.id
{
    public sealed class IManifestEdition
    {
        public readonly static int[] VALUES = new int[]
        {
            FULL,
            LITE
        };

        public const int FULL = 0X00;
        public const int LITE = 0X01;

        public static string getText(int? value)
        {
            // Unlike IDeviceClass.getText, null and unknown codes give an empty string here, not
            // "-".
            string t = "";

            if (value != null)
            {
                switch (value)
                {
                    case FULL:
                        {
                            t = "FULL";
                            break;
                        }
                    case LITE:
                        {
                            t = "LITE";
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
                // A new list is built on each read, so a caller that changes it does not affect
                // later reads.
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
