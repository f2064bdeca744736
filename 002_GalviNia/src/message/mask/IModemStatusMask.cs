/*
 * Names modem status conditions as ints from BitMask.getIntBit. Positions 1 to 16 hold failure and
 * abnormal-state entries, and positions 17 to 24 hold the watchdog, break and emergency-recover
 * entries. Position 17 is used twice: MODEM_STATUS_CONNECT has the same value as HOURLY_WATCHDOG,
 * so neither can be told apart from the other in a status value.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IModemStatusMask
    {
        public static readonly int MODEM_STATUS_EMERG_OFF = BitMask.getIntBit(1);
        public static readonly int MODEM_STATUS_INIT_FAILED = BitMask.getIntBit(2);
        public static readonly int MODEM_STATUS_IGNITION_FAILED = BitMask.getIntBit(3);
        public static readonly int MODEM_STATUS_SMSO_FAILED = BitMask.getIntBit(4);
        public static readonly int MODEM_STATUS_SMS_TEXT_MODE_SWITCH_FAILED = BitMask.getIntBit(5);
        public static readonly int MODEM_STATUS_SMS_PDU_MODE_SWITCH_FAILED = BitMask.getIntBit(6);
        public static readonly int MODEM_STATUS_NOT_READY = BitMask.getIntBit(7);
        /// <summary>
        /// Positions 8 to 10 are GPRS connection outcomes, and positions 11 to 14 are the matching
        /// GSM outcomes.
        /// </summary>
        public static readonly int MODEM_STATUS_GPRS_UNEXPECTED_TERMINATION = BitMask.getIntBit(8);
        public static readonly int MODEM_STATUS_GPRS_CONNECT_FAILED = BitMask.getIntBit(9);
        public static readonly int MODEM_STATUS_GPRS_PREMATURE_END = BitMask.getIntBit(10);
        public static readonly int MODEM_STATUS_GSM_CALL_FAILED = BitMask.getIntBit(11);
        public static readonly int MODEM_STATUS_GSM_ANSWER_FAILED = BitMask.getIntBit(12);
        public static readonly int MODEM_STATUS_GSM_UNEXPECTED_TERMINATION = BitMask.getIntBit(13);
        public static readonly int MODEM_STATUS_GSM_PREMATURE_END = BitMask.getIntBit(14);
        /// <summary>
        /// Positions 15 and 16 hold the two invalid power transitions, off and on.
        /// </summary>
        public static readonly int MODEM_STATUS_INVALID_POWER_OFF = BitMask.getIntBit(15);
        public static readonly int MODEM_STATUS_INVALID_POWER_ON = BitMask.getIntBit(16);
        public static readonly int HOURLY_WATCHDOG = BitMask.getIntBit(17);
        public static readonly int BREAK_HANDLED = BitMask.getIntBit(18);
        /// <summary>
        /// The emergency-recover stages 1 to 5 take positions 19 to 23 in order, and position 24
        /// marks the cancelled case.
        /// </summary>
        public static readonly int EMERGENCY_RECOVER_STAGE1 = BitMask.getIntBit(19);
        public static readonly int EMERGENCY_RECOVER_STAGE2 = BitMask.getIntBit(20);
        public static readonly int EMERGENCY_RECOVER_STAGE3 = BitMask.getIntBit(21);
        public static readonly int EMERGENCY_RECOVER_STAGE4 = BitMask.getIntBit(22);
        public static readonly int EMERGENCY_RECOVER_STAGE5 = BitMask.getIntBit(23);
        public static readonly int EMERGENCY_RECOVER_CANCELED = BitMask.getIntBit(24);
        /// <summary>
        /// Built from position 17, the same as HOURLY_WATCHDOG above.
        /// </summary>
        public static readonly int MODEM_STATUS_CONNECT = BitMask.getIntBit(17);
        
    }
}
