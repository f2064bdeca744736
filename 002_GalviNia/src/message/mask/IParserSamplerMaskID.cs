/*
 * Names three sampler parser flags at bit positions 1 to 3, so they can be combined in one value.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public sealed class IParserSamplerMaskID
    {
        public static readonly int FORCED = BitMask.getIntBit(1);
        public static readonly int CHECKED = BitMask.getIntBit(2);
        public static readonly int BYPASS = BitMask.getIntBit(3);
    }
}
