/*
 * Names two power-usage alarm flags at bit positions 1 and 2.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IPowerUsage
    {
        public static readonly int POWER_USAGE_BLACKOUT_ALARM = BitMask.getIntBit(1);
        public static readonly int POWER_USAGE_REENTER_ALARM = BitMask.getIntBit(2);
    }
}
