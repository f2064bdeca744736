using TorneLor.utility;

namespace GalviNia.message.mask
{
    /// <summary>
    /// Calibration result flags at positions 1 and 2. A set bit reports that the factory
    /// calibration check or reload failed.
    /// </summary>
    public static class IAdcStatusMask
    {
        /**
		 * ADC check for Factory Calibration status result
		 */
        public static readonly int ADC_CHECK_CALIBRATION_FAILED = BitMask.getIntBit(1);

        /**
		 * ADC reload of Factory Calibration status result
		 */
        public static readonly int ADC_RELOAD_CALIBRATION_FAILED = BitMask.getIntBit(2);
    }
}
