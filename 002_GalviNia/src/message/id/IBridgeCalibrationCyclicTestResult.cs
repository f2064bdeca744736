namespace GalviNia.message.id
{
    /// <summary>
    /// Bridge Cyclic Test Results.
    /// </summary>
    public sealed class IBridgeCalibrationCyclicTestResult
    {
        /// <summary>
        /// Ok (Cyclic test completed with no problem)
        /// </summary>
        public const int OK = 0;

        /// <summary>
        /// Error closing (Error while closing valve. The system detected that the valve remained opened)
        /// </summary>
        public const int ERROR_CLOSING = 1;

        /// <summary>
        /// Error opening (Error while opening valve. The system detected that the valve remained closed)
        /// </summary>
        public const int ERROR_OPENING = 2;

        /// <summary>
        /// Mismatch closing (The system detect a mismatch between the state of the valve and what was commanded. In this scenario the valve was commanded to close by the system)
        /// </summary>
        public const int MISMATCH_CLOSING = 3;

        /// <summary>
        /// Mismatch opening (The system detect a mismatch between the state of the valve and what was commanded. In this scenario the valve was commanded to open by the system)
        /// </summary>
        public const int MISMATCH_OPENING = 4;

        /// <summary>
        /// Error set to default (Error setting the transmitter to its default value)
        /// </summary>
        public const int ERROR_SET_DEFAULT = 5;

        /// <summary>
        /// Undefined
        /// </summary>
        public const int UNDEFINED = 6;
    }
}
