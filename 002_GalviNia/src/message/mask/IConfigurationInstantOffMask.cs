/*
 * Declares six instant-off option flags. Each is built from a different bit number through
 * BitMask.getIntBit, so several options, including the direct and inverse discharger pair, can be
 * held together in one int value.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IConfigurationInstantOffMask
    {
        // Instant off options
        public static readonly int INCLUDE_SWITCH_OFF_CYCLE = BitMask.getIntBit(1);
        public static readonly int SUBSAMPLE_MODE = BitMask.getIntBit(2);
        public static readonly int CUSTOM_INSTANT_OFF = BitMask.getIntBit(3);
        public static readonly int RESAMPLED_INSTANT_OFF = BitMask.getIntBit(4);
        public static readonly int PCR_DISCHARGER_DIRECT = BitMask.getIntBit(5);
        public static readonly int PCR_DISCHARGER_INVERSE = BitMask.getIntBit(6);
    }
}
