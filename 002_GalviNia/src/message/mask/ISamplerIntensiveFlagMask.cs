/*
 * Names two flags for the intensive sampler at positions 1 and 2, and gives one helper for each,
 * which tests that flag through BitMaskUtility.isAlmostOneBitSet.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public sealed class ISamplerIntensiveFlagMask
    {
        public static readonly int ACTIVE = BitMask.getIntBit(1);
        public static readonly int CONTACT_SERVER_ON_TEMRINATE = BitMask.getIntBit(2);

        /// <summary>
        /// Zero means neither flag is set.
        /// </summary>
        public const int DISACTIVE=0;

        public static bool isSamplerIntensiveActive(int flagMask)
        {
		    return BitMaskUtility.isAlmostOneBitSet(ACTIVE, flagMask);
	    }

        /// <summary>
        /// Tests the CONTACT_SERVER_ON_TEMRINATE bit in the mask.
        /// </summary>
        public static bool isContactServerOnTerminate(int flagMask)
        {
		    return BitMaskUtility.isAlmostOneBitSet(CONTACT_SERVER_ON_TEMRINATE, flagMask);
	    }
    }
}
