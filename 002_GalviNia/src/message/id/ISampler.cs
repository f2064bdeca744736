/*
 * Sampler mask constants built by BitMask.getIntBit for indices 1 to 12, with arrays that group
 * them and a fixed full mask.
 */
using GalviNia.message.id;
using TorneLor.utility;

namespace GalviNia.message.id
{
    public static class ISampler
    {
        public static readonly int SAMPLER_1 = BitMask.getIntBit(1);
        public static readonly int SAMPLER_2 = BitMask.getIntBit(2);
        public static readonly int SAMPLER_3 = BitMask.getIntBit(3);
        public static readonly int SAMPLER_4 = BitMask.getIntBit(4);
        public static readonly int SAMPLER_5 = BitMask.getIntBit(5);
        public static readonly int SAMPLER_6 = BitMask.getIntBit(6);
        public static readonly int SAMPLER_7 = BitMask.getIntBit(7);
        public static readonly int SAMPLER_8 = BitMask.getIntBit(8);

        public static readonly int SAMPLER_9 = BitMask.getIntBit(9);
        public static readonly int SAMPLER_10 = BitMask.getIntBit(10);
        public static readonly int SAMPLER_11 = BitMask.getIntBit(11);
        public static readonly int SAMPLER_12 = BitMask.getIntBit(12);

        /// <summary>
        /// Holds only the masks for samplers 1 to 10, not SAMPLER_11 or SAMPLER_12. Static
        /// initializers run in textual order, so these arrays must stay below the fields they read;
        /// placed above them, they would capture zeros.
        /// </summary>
        public static readonly int[] SAMPLERS = new int[]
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

        /// <summary>
        /// A literal 255 that is not computed from the masks above, so it does not follow changes
        /// to them.
        /// </summary>
        public static readonly int SAMPLER_FULLMASK = 255;
        public const int SAMPLER_DATATYPE_DATE = GalviNia.encode.IDeviceType.DATETIME_TYPE;
    }
}
