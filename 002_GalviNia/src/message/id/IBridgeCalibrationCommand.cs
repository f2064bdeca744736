namespace GalviNia.message.id
{
    /// <summary>
    /// Routine Data Calibration Bridge Commands. Commands sent by the Calibration User Interface to the Device Under Test in Calibration Mode.
    /// </summary>
    public sealed class IBridgeCalibrationCommand
    {
        /// <summary>
        /// Shut down command
        /// </summary>
        public const int CMD_SHUT_DOWN = 0;

        /// <summary>
        /// Calibration Positive pressure
        /// </summary>
        public const int CMD_CALIB_POSITIVE = 1;

        /// <summary>
        /// Calibration Negative pressure
        /// </summary>
        public const int CMD_CALIB_NEGATIVE = 2;

        /// <summary>
        /// Verify_Positive pressure
        /// </summary>
        public const int CMD_VERIFY_POSITIVE = 3;

        /// <summary>
        /// Verify_Negative pressure
        /// </summary>
        public const int CMD_VERIFY_NEGATIVE = 4;

        /// <summary>
        /// Cyclic test
        /// </summary>
        public const int CMD_CYCLIC_TEST = 5;

        /// <summary>
        /// Power consumption check
        /// </summary>
        public const int CMD_POWER_CONSUMPTION_CHECK = 6;

        /// <summary>
        /// Dut in Low Power
        /// </summary>
        public const int CMD_DUT_IN_LP = 7;

        /// <summary>
        /// Dut in High Power
        /// </summary>
        public const int CMD_DUT_IN_HP = 8;

        /// <summary>
        /// Modem test (when DUT in LP)
        /// </summary>
        public const int CMD_MODEM_TEST = 9;
    }
}
