/*
 * Names the GPS mode options as single-bit ints from BitMask.getIntBit, positions 1 to 5, so that
 * they can be combined in one mode value.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IGpsModeMask
    {
        public static readonly int GPS_MODE_ENABLED = BitMask.getIntBit(1);
        public static readonly int GPS_MODE_POWER_SWITCH_ENABLED = BitMask.getIntBit(2);
        public static readonly int GPS_MODE_EXTERNAL_POWER_SWITCH_ENABLED = BitMask.getIntBit(3);
        /// <summary>
        /// Positions 4 and 5 hold the two 1PPS sync options, one for the cyclic switch and one for
        /// sampling.
        /// </summary>
        public static readonly int GPS_MODE_CYCLIC_SWITCH_1PPS_SYNC = BitMask.getIntBit(4);
        public static readonly int GPS_MODE_SAMPLING_1PPS_SYNC = BitMask.getIntBit(5);
    }
}
