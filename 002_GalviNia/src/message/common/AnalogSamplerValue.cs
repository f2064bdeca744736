/*
 * Carries six nullable analog readings, encoded through IEncoderP in Order 1 to 6 and excluded
 * from IEncoder. All readings use LONG_TYPE except the unconfirmed event counter, which uses
 * ULONG_TYPE. Through IElrarexSamplerValue the class exposes elrarexValue as its generic reading
 * and reports false for the counter flag. That lets shared code tell it apart from
 * CounterSamplerValue, which reports true.
 */
namespace GalviNia.message.common
{
    public class AnalogSamplerValue : IElrarexSamplerValue
    {
        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 1, DeviceType = encode.IDeviceType.LONG_TYPE)]
        private int? correctedValue;

        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 2, DeviceType = encode.IDeviceType.LONG_TYPE)]
        private int? elrarexValue;

        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 3, DeviceType = encode.IDeviceType.LONG_TYPE)]
        private int? driverValue;

        /// <summary>
        /// Marked ULONG_TYPE while the other five fields are LONG_TYPE, even though all six are
        /// held as int?.
        /// </summary>
        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 4, DeviceType = encode.IDeviceType.ULONG_TYPE)]
        private int? unconfirmedEventCounter;

        /// <summary>
        /// The Order values follow declaration order, so highBandValue is encoded before
        /// lowBandValue even though the properties below list LowBandValue first.
        /// </summary>
        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 5, DeviceType = encode.IDeviceType.LONG_TYPE)]
        private int? highBandValue;

        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 6, DeviceType = encode.IDeviceType.LONG_TYPE)]
        private int? lowBandValue;

        /**
         * @return the correctedValue
         */

        public int? CorrectedValue
        {
            get { return correctedValue; }
            set { correctedValue = value; }
        }


        /**
         * @return the elrarexValue
         */

        public int? ElrarexValue
        {
            get { return elrarexValue; }
            set { elrarexValue = value; }
        }


        /**
         * @return the driverValue
         */

        public int? DriverValue
        {
            get { return driverValue; }
            set { driverValue = value; }
        }

        /**
         * @return the lowBandValue
         */

        public int? LowBandValue
        {
            get { return lowBandValue; }
            set { lowBandValue = value; }
        }

        /**
         * @return the highBandValue
         */

        public int? HighBandValue
        {
            get { return highBandValue; }
            set { highBandValue = value; }
        }

        /// <summary>
        /// The generic sampler value is elrarexValue, not correctedValue or driverValue.
        /// </summary>
        public int? ElrarexSamplerValue
        {
            // Returns null whenever elrarexValue is unset, even if correctedValue or driverValue
            // hold readings.
            get { return elrarexValue; }
        }

        /// <summary>
        /// Constant false, which marks an analog value; CounterSamplerValue returns true here, so
        /// callers holding only the interface can branch on it.
        /// </summary>
        public bool ElrarexSamplerCounterValue
        {
            get { return false; }
        }

        /**
         * @return the unconfirmedEventCounter
         */

        public int? UnconfirmedEventCounter
        {
            get { return unconfirmedEventCounter; }
            set { unconfirmedEventCounter = value; }
        }
    }
}
