/*
 * Names the pulse input options as ints from BitMask.getIntBit, positions 1 to 4, so they can be
 * combined in one option value.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IPulseOptionMask
    {
        public static readonly int PULSE_OPTION_INVERT_STATE = BitMask.getIntBit(1);
        public static readonly int PULSE_OPTION_INSTANT_NOTIFICATION = BitMask.getIntBit(2);
        public static readonly int PULSE_OPTION_ONLY_FIRST_NOTIFICATION = BitMask.getIntBit(3);
        public static readonly int PULSE_OPTION_RATIO_NOTIFICATION = BitMask.getIntBit(4);

        /// <summary>
        /// Built from position 3, the same as PULSE_OPTION_ONLY_FIRST_NOTIFICATION, so the two have
        /// equal values.
        /// </summary>
        public static readonly int PULSE_OPTION_COUNTER = BitMask.getIntBit(3);
    }
}
