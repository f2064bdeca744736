/*
 * Names flash-memory failure conditions as single-bit ints from BitMask.getIntBit, positions 1 to
 * 14 with none repeated, so a flash status value can report several failures at once. The first
 * four describe capabilities that are missing, and the rest describe failed operations or errors
 * found.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IFlashStatusMask
    {
        public static readonly int FLASH_NOT_READEABLE = BitMask.getIntBit(1);
        public static readonly int FLASH_NOT_WRITEABLE = BitMask.getIntBit(2);
        public static readonly int FLASH_NOT_COMPAREABLE = BitMask.getIntBit(3);
        public static readonly int FLASH_NOT_RESTOREABLE = BitMask.getIntBit(4);
        /// <summary>
        /// Positions 5 to 10 pair each page or buffer operation with its own failure bit.
        /// </summary>
        public static readonly int FLASH_PAGE_READ_FAILED = BitMask.getIntBit(5);
        public static readonly int FLASH_BUFFER_READ_FAILED = BitMask.getIntBit(6);
        public static readonly int FLASH_PAGE_WRITE_FAILED = BitMask.getIntBit(7);
        public static readonly int FLASH_BUFFER_WRITE_FAILED = BitMask.getIntBit(8);
        public static readonly int FLASH_COMPARE_FAILED = BitMask.getIntBit(9);
        public static readonly int FLASH_PAGE_STORE_FAILED = BitMask.getIntBit(10);
        /// <summary>
        /// Positions 11 to 14 are error classes: coherence, CRC, bounds and generic.
        /// </summary>
        public static readonly int FLASH_COHERENCE_ERROR = BitMask.getIntBit(11);
        public static readonly int FLASH_CRC_ERROR = BitMask.getIntBit(12);
        public static readonly int FLASH_BOUNDS_EXCEDED = BitMask.getIntBit(13);
        public static readonly int FLASH_GENERIC_ERROR = BitMask.getIntBit(14);
    }
}
