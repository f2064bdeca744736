/*
 * Names the sampler flag bits and gives helpers that test the active and continuous on/off flags
 * in a flag mask. Both helpers pass one flag and the mask to BitMaskUtility.isAlmostOneBitSet.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public sealed class ISamplerFlagMask
    {
        public static readonly int ACTIVE = BitMask.getIntBit(1);
        public static readonly int CONTINUOUS_IOFF = BitMask.getIntBit(2);
        public static readonly int PROGRESSIVE5 = BitMask.getIntBit(3);
        public static readonly int EXCLUDE_OFF_TIME = BitMask.getIntBit(4);
        public static readonly int EXCLUDE_ON_TIME = BitMask.getIntBit(5);
        /// <summary>
        /// RESAMPLED_IOFF and INVERT_SIGN are both built from position 6 and so have equal values.
        /// </summary>
        public static readonly int RESAMPLED_IOFF = BitMask.getIntBit(6);
        public static readonly int INVERT_SIGN = BitMask.getIntBit(6);

        public static readonly int DISABLE_COMMON_STORE = BitMask.getIntBit(7);

        /// <summary>
        /// Zero, the value with no flag set, used for an inactive sampler.
        /// </summary>
        public const int DISACTIVE=0;

        /// <summary>
        /// Reports the ACTIVE bit of the mask through BitMaskUtility.isAlmostOneBitSet.
        /// </summary>
        public static bool isSamplerActive(int flagMask)
        {
            return BitMaskUtility.isAlmostOneBitSet(ACTIVE, flagMask);
        }

        /// <summary>
        /// Same test as isSamplerActive, applied to the CONTINUOUS_IOFF bit.
        /// </summary>
        public static bool isSamplerOnOffContinuos(int flagMask) 
        {
		    return BitMaskUtility.isAlmostOneBitSet(CONTINUOUS_IOFF, flagMask);
	    }
    }
}
