using TorneLor.utility;

namespace GalviNia.message.mask
{
    /// <summary>
    /// Timer status flags for low energy firmware, describing TMR1 overflow, rollover and drift
    /// against the RTCC.
    /// </summary>
    public static class IDeviceExtensionStatusMask
    {
		/**
		 * For low energy firmware, 
		 * if this bit has been activated, it means that the "TMR1" has overflow (16 bits).
		 * "TMR1" is not high enough to track the rollover
		 */
		public static readonly int DEVICE_STATUS_TIMER_TMR1_OVERFLOW = BitMask.getIntBit(1);

		/**
		 * For low energy firmware, 
		 * if this bit has been activated, it means that a new second has been calculated on "TMR1".
		 * "TMR1" is 1 second later
		 */
		public static readonly int DEVICE_STATUS_TIMER_SECONDS_ROLLDOWN = BitMask.getIntBit(2);

		/**
		 * For low energy firmware,
		 * if this bit has been activated, it means that "TMR1" value has been rolldown warn the counter.
		 * The device "TMR1" can not track a second : "TMR1 RTCC" has been requested during the communication 
		 */
		public static readonly int DEVICE_STATUS_TIMER_MILLISECONDS_ROLLDOWN = BitMask.getIntBit(3);

		/**
		 * For low energy firmware,
		 * if this bit has been activated, it means that the delay calulated on "TMR1" is upper than 
		 * the drift time allowed.
		 * The device "TMR1" has a problem with is clock (not able to divide the system clock)
		 */
		public static readonly int DEVICE_STATUS_TIMER_MILLISECONDS_OVERFLOW = BitMask.getIntBit(4);

		/**
		 * For low energy firmware,
		 * if this bit has been activated, it means that the delay calulated between the "TMR1" and the "RTCC"
		 * is upper than 4 ticks
		 */
		public static readonly int DEVICE_STATUS_TIMER_TMR1_RTCC_LATENCY_EXCESS = BitMask.getIntBit(5);

		/// <summary>
		/// Position 6 follows the five timer flags and is not one of them.
		/// </summary>
		public static readonly int DEVICE_STATUS_WEAK_STATUS_REPORT = BitMask.getIntBit(6);
	}
}
