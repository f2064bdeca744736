/*
 * Gives each activation mode and option its own single-bit int from BitMask.getIntBit, so callers
 * can OR several into one value and test each one separately. Positions 1 to 5 hold the channel
 * and GPRS retry entries, and positions 9 to 14 hold the entries named with ACTIVATIONMODE.
 * Positions 6 to 8 are not assigned here.
 */
using TorneLor.utility;

namespace GalviNia.message.id
{
    public static class IActivationMode
    {
        public static readonly int MODE_GSM = BitMask.getIntBit(1);
        public static readonly int MODE_GPRS = BitMask.getIntBit(2);
        public static readonly int MODE_SMS = BitMask.getIntBit(3);
        public static readonly int MODE_SMS_PDU = BitMask.getIntBit(4);
        /// <summary>
        /// This option is built from position 5, next to the channel modes, so it can be combined
        /// with them in one activation value.
        /// </summary>
        public static readonly int GPRS_CONNECT_QUICK_SHORT_RETRY_ACTIVATIONMODE = BitMask.getIntBit(5);
        public static readonly int RESTART_SMS_ACTIVATIONMODE = BitMask.getIntBit(9);
        public static readonly int MEASURE_SMS_ACTIVATIONMODE = BitMask.getIntBit(10);
        public static readonly int POWER_SMS_ACTIVATIONMODE = BitMask.getIntBit(11);
        public static readonly int BATTERY_FAILURE_SMS_ACTIVATIONMODE = BitMask.getIntBit(12);
        public static readonly int SYNC_SMS_ACTIVATIONMODE = BitMask.getIntBit(13);
        public static readonly int GPRS_BOOST_SEND_ACTIVATIONMODE = BitMask.getIntBit(14);
    }
}
