/*
 * Holds a counter reading: a final value, a current state and an unconfirmed event counter,
 * encoded through IEncoderP in that order. The first two are UINT_TYPE and the counter is
 * ULONG_TYPE. Through IElrarexSamplerValue it offers finalValue as the generic reading and reports
 * true for the counter flag.
 */
namespace GalviNia.message.common
{
    public class CounterSamplerValue : IElrarexSamplerValue
    {
        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 1, DeviceType = encode.IDeviceType.UINT_TYPE)]
        private int? finalValue;

        [encode.annotation.IEncoderP(Order = 2, DeviceType = encode.IDeviceType.UINT_TYPE), encode.annotation.IEncoder(Exclude = true)]
        private int? currentState;

        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 3, DeviceType = encode.IDeviceType.ULONG_TYPE)]
        private int? unconfirmedEventCounter;

        /// <summary>
        /// The generic reading is finalValue, not currentState; it is null until FinalValue is set.
        /// </summary>
        public int? ElrarexSamplerValue
        {
            get { return finalValue; }
        }

        /// <summary>
        /// Constant true; AnalogSamplerValue returns false, so callers can tell the two apart
        /// through the interface.
        /// </summary>
        public bool ElrarexSamplerCounterValue
        {
            get { return true; }
        }

        /**
         * @return the currentState
         */

        public int? CurrentState
        {
            get { return currentState; }
            set { currentState = value; }
        }


        /**
         * @return the finalValue
         */

        public int? FinalValue
        {
            get { return finalValue; }
            set { finalValue = value; }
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
