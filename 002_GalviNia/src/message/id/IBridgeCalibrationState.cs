namespace GalviNia.message.id
{
    /// <summary>
    /// State of the bridge application
    /// </summary>
    public sealed class IBridgeCalibrationState
    {
        /// <summary>
        /// IDLE Processing State
        /// </summary>
        public const int IDLE = 0;

        /// <summary>
        /// Calibration Positive pressure in execution
        /// </summary>
        public const int CALIB_POSITIVE = 1;

        /// <summary>
        /// Calibration Negative pressure
        /// </summary>
        public const int CALIB_NEGATIVE = 2;

        /// <summary>
        /// Verify_Positive pressure
        /// </summary>
        public const int VERIFY_POSITIVE = 3;

        /// <summary>
        /// Verify_Negative pressure
        /// </summary>
        public const int VERIFY_NEGATIVE = 4;

        /// <summary>
        /// Cyclic test in execution
        /// </summary>
        public const int CYCLIC_TEST_IN_EXECUTION = 5;

        /// <summary>
        /// Cyclic test done
        /// </summary>
        public const int CYCLIC_TEST_DONE = 6;

        /// <summary>
        /// Power consumption check in progress or done
        /// </summary>
        public const int POWER_CONSUMPTION_CHECK = 7;

        /// <summary>
        /// Dut in Low Power in execution
        /// </summary>
        public const int DUT_IN_LP_IN_EXECUTION = 8;

        /// <summary>
        /// Dut in Low Power done
        /// </summary>
        public const int DUT_IN_LP_DONE = 9;

        /// <summary>
        /// Dut in High Power in execution
        /// </summary>
        public const int DUT_IN_HP_IN_EXECUTION = 10;

        /// <summary>
        /// Dut in High Power done
        /// </summary>
        public const int DUT_IN_HP_DONE = 11;

        /// <summary>
        /// Modem test (when DUT in LP)
        /// </summary>
        public const int MODEM_TEST = 12;
    }
}
