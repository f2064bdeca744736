/*
 * Names a single user-right flag.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public sealed class IUserRightMask
    {
        /// <summary>
        /// Built from position 0, while the other mask classes here start at position 1.
        /// </summary>
        public static readonly int RIGHT_FIDO_O_ZERO_LEVEL = BitMask.getIntBit(0);
    }
}
