/*
 * Names two GPS status flags at bit positions 1 and 2, each about on/off handling and PPS.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IGpsStatusMask
    {
        public static readonly int GPS_STATUS_ON_OFF_CANCELLED_DUE_PPS_MISS = BitMask.getIntBit(1);
        public static readonly int GPS_STATUS_ON_OFF_BROKEN_DUE_PPS_LOSS = BitMask.getIntBit(2);
    }
}
