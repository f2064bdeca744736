/*
 * Names monitor status flags as single-bit ints from BitMask.getIntBit, plus one combined mask.
 * Positions 1 to 15 are listed in order, then 31, 32, 28 and 30 follow out of order, and positions
 * 16 to 27 and 29 are not used. MONITOR_STATUS_DEVICE_RESTART joins the first three flags so that
 * one test can check for any restart indication.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IMonitorStatusMask
    {
        public static readonly int MONITOR_STATUS_BATTERY_PIN = BitMask.getIntBit(1);
        public static readonly int MONITOR_STATUS_POWER_MANIFEST = BitMask.getIntBit(2);
        public static readonly int MONITOR_STATUS_RESTART = BitMask.getIntBit(3);
        public static readonly int MONITOR_STATUS_HARDWARE_40 = BitMask.getIntBit(4);
        public static readonly int MONITOR_STATUS_FLASH_WINBOND = BitMask.getIntBit(5);
        public static readonly int MONITOR_STATUS_HIGH_POWER = BitMask.getIntBit(6);
        /// <summary>
        /// Positions 7 to 10 describe the connection channel and APN mode, and positions 11 to 15
        /// describe the cause of the connection.
        /// </summary>
        public static readonly int MONITOR_STATUS_CONNECT_CHANNEL_GPRS = BitMask.getIntBit(7);
        public static readonly int MONITOR_STATUS_CONNECT_MODE_PUBLIC_APN = BitMask.getIntBit(8);
        public static readonly int MONITOR_STATUS_CONNECT_MODE_PRIVATE_APN = BitMask.getIntBit(9);
        public static readonly int MONITOR_STATUS_CONNECT_CHANNEL_GSM = BitMask.getIntBit(10);
        public static readonly int MONITOR_STATUS_CONNECT_CAUSE_SHORT_RETRY = BitMask.getIntBit(11);
        public static readonly int MONITOR_STATUS_CONNECT_CAUSE_LONG_RETRY = BitMask.getIntBit(12);
        public static readonly int MONITOR_STATUS_CONNECT_CAUSE_SCHEDULE = BitMask.getIntBit(13);
        public static readonly int MONITOR_STATUS_CONNECT_CAUSE_USER_REQUEST = BitMask.getIntBit(14);
        public static readonly int MONITOR_STATUS_CONNECT_CAUSE_CONTACT_SERVER = BitMask.getIntBit(15);
        public static readonly int MONITOR_STATUS_MULTIMETER_MODE_READING = BitMask.getIntBit(31);
        public static readonly int MONITOR_STATUS_INTENSIVE_AC_FILTER_DISABLED = BitMask.getIntBit(32);
        public static readonly int MONITOR_STATUS_BATTERY_FAILURE = BitMask.getIntBit(28);
        public static readonly int PRESSURE_MONITOR_DENSE_MODE_READING = BitMask.getIntBit(30);

        /// <summary>
        /// Union of the battery-pin, power-manifest and restart bits. Tested as a whole, it matches
        /// a status that has any or all of the three, depending on the check used.
        /// </summary>
        public static readonly int MONITOR_STATUS_DEVICE_RESTART = MONITOR_STATUS_BATTERY_PIN | MONITOR_STATUS_POWER_MANIFEST | MONITOR_STATUS_RESTART;
    }
}
