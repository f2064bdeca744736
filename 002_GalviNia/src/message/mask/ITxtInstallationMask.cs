/*
 * Names four options for the text installation output at positions 1 to 4, plus their union.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public sealed class ITxtInstallationMask
    {
        public static readonly int INCLUDE_SEARCH_ELEMENTS_MASK = BitMask.getIntBit(1);
        public static readonly int INCLUDE_MORE_SHUNT_MASK = BitMask.getIntBit(2);
        public static readonly int INCLUDE_CLASSID_MASK = BitMask.getIntBit(3);
        public static readonly int INCLUDE_INVARIANT_FORMAT_MASK = BitMask.getIntBit(4);
        /// <summary>
        /// OR of all four include options. This constant has to be extended whenever a new include
        /// option is added.
        /// </summary>
        public static readonly int INCLUDE_ALL_MASK = INCLUDE_SEARCH_ELEMENTS_MASK | INCLUDE_MORE_SHUNT_MASK | INCLUDE_CLASSID_MASK | INCLUDE_INVARIANT_FORMAT_MASK;
    }
}
