/*
 * Sampler numbers 1 to 10 as plain ints, the lists of them for each device customization, and the
 * AC/DC rules: even ids are AC, odd ids and null are DC, and each DC id pairs with the next AC id.
 */
using System.Collections.Generic;
using TorneLor.utility;
using GalviNia.utility;

namespace GalviNia.message.id
{
    public sealed class ISamplerID
    {
        public const int SAMPLER_1 = 1;
        public const int SAMPLER_2 = 2;
        public const int SAMPLER_3 = 3;
        public const int SAMPLER_4 = 4;
        public const int SAMPLER_5 = 5;
        public const int SAMPLER_6 = 6;
        public const int SAMPLER_7 = 7;
        public const int SAMPLER_8 = 8;

        public const int SAMPLER_9 = 9;
        public const int SAMPLER_10 = 10;


        /**
         * Per retrocompatibilitá 8 samplers old.
         */
        public static readonly int[] OLD_8_SAMPLERS = new int[]
        {
            SAMPLER_1,
            SAMPLER_2,
            SAMPLER_3,
            SAMPLER_4,
            SAMPLER_5,
            SAMPLER_6,
            SAMPLER_7,
            SAMPLER_8
        };

        public static readonly int[] FULL_SAMPLERS = new int[]
        {
            SAMPLER_1,
            SAMPLER_2,
            SAMPLER_3,
            SAMPLER_4,
            SAMPLER_5,
            SAMPLER_6,
            SAMPLER_7,
            SAMPLER_8,
            SAMPLER_9,
            SAMPLER_10
        };

        /// <summary>
        /// Literal values, not built from the constants above.
        /// </summary>
        public static readonly List<int?> LIST_8_SAMPLERS = new List<int?>(new int?[] { 1, 2, 3, 4, 5, 6, 7, 8 });
        public static readonly List<int?> LIST_FULL_SAMPLERS = new List<int?>(new int?[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });

        public static List<int?> getListSamplers(int? deviceCustomization)
        {
            // A true result from isDalranorCustomization gives the ten-sampler list, and anything
            // else gives the eight-sampler list. The shared static list itself is returned, so a
            // caller that adds or removes items changes it for every later call.
            return IDeviceCustomization.isDalranorCustomization(deviceCustomization) ? LIST_FULL_SAMPLERS : LIST_8_SAMPLERS;
        }


        public static bool isAC(int? samplerID)
        {
            return (samplerID != null && (samplerID % 2) == 0);
        }

        public static bool isDC(int? samplerID)
        {
            // Null is not AC, so isDC(null) is true.
            return !isAC(samplerID);
        }

        public static int? getRelatedAcSamplerID(int? dcSamplerID)
        {
            int? relatedAcSamplerID = null;
            // The null check is needed because isDC accepts null. Example: 3 gives 4, 9 gives 10,
            // and an even id such as 4 gives null.
            if (dcSamplerID != null && isDC(dcSamplerID))
            {
                relatedAcSamplerID = dcSamplerID + 1;
            }
            return relatedAcSamplerID;
        }
    }
}
