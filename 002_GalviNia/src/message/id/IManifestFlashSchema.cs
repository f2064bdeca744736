/*
 * Defines the two flash schema codes a manifest can hold and two sets of labels for them. getText
 * and Values give the general labels, and getG4OText and G4OValues give the G4-O labels for the
 * same two codes. Both lists follow VALUES order and are built anew on each read.
 */
using System.Collections.Generic;
using GalviNia.utility;

namespace GalviNia.message.id
{
    public sealed class IManifestFlashSchema
    {
        public readonly static int[] VALUES = new int[]
        {
            SCHEMA_5_64Mb,
            SCHEMA_2_256Mb
        };

        public const int SCHEMA_5_64Mb = 0X00;

        public const int SCHEMA_2_256Mb = 0X01;

        public static string getText(int? value)
        {
            string t = "";

            if (value != null)
            {
                switch (value)
                {
                    case SCHEMA_5_64Mb:
                        {
                            t = "5x64Mb";
                            break;
                        }
                    case SCHEMA_2_256Mb:
                        {
                            t = "2x256Mb";
                            break;
                        }
                }
            }

            return t;
        }


        /// <summary>
        /// Uses the same codes as getText with different labels. Code 0 gives "1x64Mb" here against
        /// "5x64Mb" there, and code 1 gives "1x256Mb" against "2x256Mb". Null or unknown codes give
        /// an empty string.
        /// </summary>
        public static string getG4OText(int? value)
        {
            string t = "";

            if (value != null)
            {
                switch (value)
                {
                    case SCHEMA_5_64Mb:
                        {
                            t = "1x64Mb";
                            break;
                        }
                    case SCHEMA_2_256Mb:
                        {
                            t = "1x256Mb";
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
                // Sized and filled from VALUES exactly as Values is; only the label function
                // differs.
                IList<ManifestValue> l = new List<ManifestValue>(VALUES.Length);
                for (int i = 0; i < VALUES.Length; ++i)
                {
                    int val = VALUES[i];
                    ManifestValue mv = new ManifestValue(val, getG4OText(val));
                    l.Add(mv);
                }

                return l;
            }
        }
    }
}
