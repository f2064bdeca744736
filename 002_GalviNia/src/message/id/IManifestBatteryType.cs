/*
 * Lists the battery type codes a manifest can hold and gives each a label. Values builds a new
 * list of ManifestValue pairs, one per entry of VALUES in array order, each with its getText
 * label; LITHIUM (0) comes first, with the text "LITHIUM".
 */
using System.Collections.Generic;
using GalviNia.utility;

namespace GalviNia.message.id
{
    public sealed class IManifestBatteryType
    {
        /// <summary>
        /// VALUES can name the constants declared below it because const fields are compile-time
        /// values and do not depend on declaration order.
        /// </summary>
        public readonly static int[] VALUES = new int[]
        {
            LITHIUM,
            KIFePO4
        };

        public const int LITHIUM = 0x00;
        public const int KIFePO4 = 0x01;


        public static string getText(int? value)
        {
            // Null and any code other than 0 or 1 give an empty string.
            string t = "";

            if (value != null)
            {
                switch (value)
                {
                    case LITHIUM:
                        {
                            t = "LITHIUM";
                            break;
                        }
                    case KIFePO4:
                        {
                            t = "KIFePO4";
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
    }
}
