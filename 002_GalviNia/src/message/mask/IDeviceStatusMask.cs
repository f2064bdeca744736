/*
 * Names the device status flags as single-bit ints from BitMask.getIntBit, using positions 1
 * through 32, one per flag and none repeated. A device status value is meant to be a combination
 * of these, and each condition is tested by its own bit. Related flags are not always next to each
 * other: the sample-leak entries sit at positions 2 to 6 and again at 11.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public  static class IDeviceStatusMask
    {
        public static readonly int DEVICE_STATUS_PER_SECOND_SAFETY_CHECK_FAIL = BitMask.getIntBit(1);
        public static readonly int DEVICE_STATUS_POSSIBLE_SAMPLE_LEAK1 = BitMask.getIntBit(2);
        public static readonly int DEVICE_STATUS_POSSIBLE_SAMPLE_LEAK2 = BitMask.getIntBit(3);
        public static readonly int DEVICE_STATUS_POSSIBLE_SAMPLE_LEAK3 = BitMask.getIntBit(4);
        public static readonly int DEVICE_STATUS_POSSIBLE_SAMPLE_LEAK4 = BitMask.getIntBit(5);
        public static readonly int DEVICE_STATUS_POSSIBLE_SAMPLE_LEAK5 = BitMask.getIntBit(6);
        public static readonly int DEVICE_STATUS_TIME_LEAK_ON_POWER_CHECK = BitMask.getIntBit(7);
        /// <summary>
        /// Positions 8 and 9 are the two real-time-clock entries, one for a resync and one for a
        /// clock failure.
        /// </summary>
        public static readonly int DEVICE_STATUS_RTCC_RESYNC = BitMask.getIntBit(8);
        public static readonly int DEVICE_STATUS_RTCC_CLOCK_FAILURE = BitMask.getIntBit(9);
        public static readonly int DEVICE_STATUS_INCONSISTENT_SAMPLE_DRDY = BitMask.getIntBit(10);
        /// <summary>
        /// This sixth sample-leak flag sits at position 11, apart from the first five at positions
        /// 2 to 6. A check for "any sample leak" has to include it separately.
        /// </summary>
        public static readonly int DEVICE_STATUS_POSSIBLE_SAMPLE_LEAK6 = BitMask.getIntBit(11);
        public static readonly int DEVICE_STATUS_COMMON_STORE_OVERFLOW = BitMask.getIntBit(12);
        public static readonly int DEVICE_STATUS_INTENSIVE_STORE_OVERFLOW = BitMask.getIntBit(13);
        public static readonly int DEVICE_STATUS_SCAN_BUSY_DURING_READ_SAMPLED_MEASURES = BitMask.getIntBit(14);
        public static readonly int DEVICE_STATUS_GSM_INTERRUPT_WAKE = BitMask.getIntBit(15);
        public static readonly int DEVICE_STATUS_MIWI_INTERRUPT_WAKE = BitMask.getIntBit(16);
        public static readonly int DEVICE_STATUS_MIWI_ON = BitMask.getIntBit(17);
        public static readonly int DEVICE_STATUS_MODEM_ON = BitMask.getIntBit(18);
        public static readonly int DEVICE_STATUS_UART1_FAILURE = BitMask.getIntBit(19);
        public static readonly int DEVICE_STATUS_UART2_FAILURE = BitMask.getIntBit(20);
        /// <summary>
        /// The three battery-failure entries at positions 21 to 23 are separate bits, so a status
        /// can have the failure bit set with or without the SMS-raised and SMS-sent bits.
        /// </summary>
        public static readonly int DEVICE_STATUS_BATTERY_FAILURE = BitMask.getIntBit(21);
        public static readonly int DEVICE_STATUS_BATTERY_FAILURE_SMS_RAISED = BitMask.getIntBit(22);
        public static readonly int DEVICE_STATUS_BATTERY_FAILURE_SMS_SENT = BitMask.getIntBit(23);
        public static readonly int DEVICE_STATUS_HIGH_POWER_OPERATIVE_MODE = BitMask.getIntBit(24);
        /// <summary>
        /// Positions 25 to 29 hold the modem failure and recovery entries, each its own bit.
        /// </summary>
        public static readonly int DEVICE_STATUS_MODEM_FAILURE = BitMask.getIntBit(25);
        public static readonly int DEVICE_STATUS_MODEM_RECOVER = BitMask.getIntBit(26);
        public static readonly int DEVICE_STATUS_MODEM_USER_RECOVER = BitMask.getIntBit(27);
        public static readonly int DEVICE_STATUS_MODEM_EMERGENCY_SYSTEM_RESTART = BitMask.getIntBit(28);
        public static readonly int DEVICE_STATUS_MODEM_EMERGENCY_UNATTENDED_SYSTEM_RESTART = BitMask.getIntBit(29);
        public static readonly int DEVICE_STATUS_RECALL_INFO_UPDATE_TIMEOUT = BitMask.getIntBit(30);
        public static readonly int DEVICE_STATUS_CONTINUOUSIOFF_AUTOMATIC_ACTIVATION = BitMask.getIntBit(31);
        /// <summary>
        /// This is the highest position used here.
        /// </summary>
        public static readonly int DEVICE_STATUS_PRESSURE_LOW_POWER_MODE = BitMask.getIntBit(32);
    }
}
