/*
 * Names the GPS monitor status flags as single-bit ints from BitMask.getIntBit, positions 1 to 8,
 * for testing a combined monitor status value.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IGpsSmartMonitorMask
    {
        public static readonly int GPS_STATUS_MONITOR_STATUS_GPS_READY = BitMask.getIntBit(1);
        public static readonly int GPS_STATUS_MONITOR_STATUS_GPS_ENABLED = BitMask.getIntBit(2);
        /// <summary>
        /// Positions 3 and 4 report the sync state, and positions 7 and 8 report leaks for the same
        /// two sync targets, cyclic switch and sampling.
        /// </summary>
        public static readonly int GPS_STATUS_MONITOR_STATUS_CYCLIC_SWITCH_1PPS_SYNC = BitMask.getIntBit(3);
        public static readonly int GPS_STATUS_MONITOR_STATUS_SAMPLING_1PPS_SYNC = BitMask.getIntBit(4);
        /// <summary>
        /// Positions 5 and 6 are the fault entries for an invalid PPS and a module that does not
        /// respond.
        /// </summary>
        public static readonly int GPS_STATUS_MONITOR_STATUS_PPS_INVALID = BitMask.getIntBit(5);
        public static readonly int GPS_STATUS_MONITOR_STATUS_MODULE_NOT_RESPONDING = BitMask.getIntBit(6);
        public static readonly int GPS_STATUS_MONITOR_STATUS_CYCLIC_SWITCH_1PPS_LEAKS = BitMask.getIntBit(7);
        public static readonly int GPS_STATUS_MONITOR_STATUS_SAMPLING_1PPS_LEAKS = BitMask.getIntBit(8);
    }
}
