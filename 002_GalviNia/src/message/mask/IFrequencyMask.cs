/*
 * Names frequency and filter options as flag values. Most come from bit positions, and two are
 * written as literal ints.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IFrequencyMask
    {
        public static readonly int FREQUENCY_50HZ = BitMask.getIntBit(1);
        public static readonly int FREQUENCY_60HZ = BitMask.getIntBit(2);
        public static readonly int FREQUENCY_EXCLUDE_INTENSIVE_AC_FILTER = BitMask.getIntBit(3);
        public static readonly int FREQUENCY_16Hz_TRANISTGAS = BitMask.getIntBit(6);
        /// <summary>
        /// An alias that holds exactly the same value as FREQUENCY_16Hz_TRANISTGAS, so the two are
        /// indistinguishable in a mask.
        /// </summary>
        public static readonly int FREQUENCY_16Hz_RALNOFEN = FREQUENCY_16Hz_TRANISTGAS;
        /// <summary>
        /// Unlike the other entries, this value and the next are literal numbers and not
        /// BitMask.getIntBit positions.
        /// </summary>
        public static readonly int CYCLIC_SWITCH_NORMAL_STATE_OVERRIDDEN = 32; // special case
        public static readonly int CYCLIC_SWITCH_NORMAL_STATE_OVERRIDE_NORMALLY_CLOSED = 64; // special case

    }
}
