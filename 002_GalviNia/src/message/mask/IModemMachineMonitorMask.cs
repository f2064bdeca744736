/*
 * Names the flags of the modem state machine monitor as ints from BitMask.getIntBit, positions 1
 * to 27. Each entry gets its own position except at position 19, which two entries share. A
 * monitor value combines these flags, and each one is tested by its bit.
 */
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public static class IModemMachineMonitorMask
    {

        /// <summary>
        /// Positions 1 to 9 hold the connection request, the channel change, keep-active, and the
        /// completion, working, schedule, retry, abort and timeout flags.
        /// </summary>
        public static readonly int CONNECTION_REQUEST_RAISED = BitMask.getIntBit(1);
        public static readonly int CONNECTION_CHANNEL_CHANGE = BitMask.getIntBit(2);
        public static readonly int KEEP_MODEM_ACTIVE = BitMask.getIntBit(3);
        public static readonly int COMPLETION_FLAG = BitMask.getIntBit(4);
        public static readonly int WORKING_FLAG = BitMask.getIntBit(5);
        public static readonly int SCHEDULE_VALID_FLAG = BitMask.getIntBit(6);
        public static readonly int RETRY_FLAG = BitMask.getIntBit(7);
        public static readonly int ABORT_FLAG = BitMask.getIntBit(8);
        public static readonly int TIMEOUT_FLAG = BitMask.getIntBit(9);
        public static readonly int CHANNEL_TEST_MODE = BitMask.getIntBit(10);
        /// <summary>
        /// Positions 11 and 12 hold the last result for each channel, GPRS and GSM.
        /// </summary>
        public static readonly int LAST_GPRS_RESULT = BitMask.getIntBit(11);
        public static readonly int LAST_GSM_RESULT = BitMask.getIntBit(12);
        public static readonly int ENTER_IDLE_EVENT = BitMask.getIntBit(13);
        public static readonly int CONTACT_SERVER_MODE = BitMask.getIntBit(14);
        public static readonly int CONTACT_SERVER_PENDING = BitMask.getIntBit(15);
        public static readonly int CONNECTING = BitMask.getIntBit(16);
        public static readonly int CONNECTED = BitMask.getIntBit(17);
        public static readonly int EMERG_OFF_TEST_TRIGGERED = BitMask.getIntBit(18);
        /// <summary>
        /// BREAK and USER_REQUEST_MODE are both built from position 19, so the two have the same
        /// value and testing one tests the other.
        /// </summary>
        public static readonly int BREAK = BitMask.getIntBit(19);
        public static readonly int USER_REQUEST_MODE = BitMask.getIntBit(19);
        public static readonly int SCHEDULED_MODE = BitMask.getIntBit(20);
        public static readonly int POWER_SAFE_MODE = BitMask.getIntBit(21);

        /// <summary>
        /// Positions 22 to 27 hold the resume, listener-timeout, ring, CTS and pending or poll RX
        /// data indicators.
        /// </summary>
        public static readonly int RESUME_EVENT_INDICATOR = BitMask.getIntBit(22);
        public static readonly int LISTENER_TIMEOUT_INDICATOR = BitMask.getIntBit(23);
        public static readonly int RESUME_RING_EVENT = BitMask.getIntBit(24);
        public static readonly int RESUME_CTS_EVENT = BitMask.getIntBit(25);
        public static readonly int PENDING_RX_DATA_INDICATOR = BitMask.getIntBit(26);
        public static readonly int POLL_RX_DATA_NEEDED = BitMask.getIntBit(27);
    }
}
