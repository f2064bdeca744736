/*
 * Single-bit request flags, combined into the mask that enables periodic device requests; each
 * value has its own bit, so flags can be ORed together.
 */
namespace FidoUniversal.core.device
{
    public class IDeviceCommunicationMask
    {
        public const int REQUEST_SYNC = 0x0001; // every 5-10 seconds
        public const int REQUEST_MONITOR = 0x0002;
        public const int REQUEST_SCHEDULE = 0x0004;  // every minutes
        public const int REQUEST_PRESSURE_MONITOR = 0x0008;
        public const int REQUEST_PRESSURE_CONFIGURATION = 0x0010;

        /// <summary>
        /// Lists every flag in one array; NextSleepingMillis walks it when looking for the next due
        /// request.
        /// </summary>
        public static readonly int[] REQUESTS = new int[] { REQUEST_SYNC, REQUEST_MONITOR, REQUEST_SCHEDULE, REQUEST_PRESSURE_MONITOR, REQUEST_PRESSURE_CONFIGURATION };
    }
}
