/*
 * Names ZigBee failure conditions as single-bit ints from BitMask.getIntBit, positions 1 to 5, so
 * one status value can report several failures.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IZigBeeStatusMask
    {
        public static readonly int POWER_WAKEUP_FAILURE = BitMask.getIntBit(1);
        public static readonly int INIT_PROTOCOL_FAILURE = BitMask.getIntBit(2);
        public static readonly int CONNECT_FAILURE = BitMask.getIntBit(3);
        public static readonly int TX_FAILURE = BitMask.getIntBit(4);
        public static readonly int POLL_FAILURE = BitMask.getIntBit(5);
    }
}
