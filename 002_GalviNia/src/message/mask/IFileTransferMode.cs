/*
 * Gives flags for how a file is transferred. Positions 1 to 3 hold the transfer modes and position
 * 6 holds a keep-compressed option. Positions 4 and 5 are not assigned.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public sealed class IFileTransferMode
    {
        public static readonly int MODE_NORMAL = BitMask.getIntBit(1);
        public static readonly int MODE_ZIP = BitMask.getIntBit(2);
        public static readonly int MODE_7Z = BitMask.getIntBit(3);
        public static readonly int KEEP_COMPRESSED = BitMask.getIntBit(6);
    }
}
