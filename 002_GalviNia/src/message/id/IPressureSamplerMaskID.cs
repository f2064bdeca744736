/*
 * Sampler flag bits FORCED, CHECKED and BYPASS, built by BitMask.getIntBit from indices 1 to 3.
 */
using GalviNia.message.mask;

namespace GalviNia.message.id
{
    public static class IPressureSamplerMaskID
    {
        public static readonly int FORCED = BitMask.getIntBit(1);
        public static readonly int CHECKED = BitMask.getIntBit(2);
        public static readonly int BYPASS = BitMask.getIntBit(3);
    }
}
