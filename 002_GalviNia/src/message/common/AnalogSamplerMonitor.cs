/*
 * Holds one analog sampler reading as three fields: a flags bitmask, a mask, and the
 * AnalogSamplerValue the mask governs. Each field is excluded from IEncoder and ordered 1 to 3
 * under IEncoderP, so the bitmask comes first, then the mask, then the value. The
 * ElrarexSamplerValue property hands out the same value object through the IElrarexSamplerValue
 * interface, so callers can read it without knowing it is analog.
 */
namespace GalviNia.message.common
{
    public class AnalogSamplerMonitor : IElrarexSamplerMonitor
    {
        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 1, DeviceType = encode.IDeviceType.LONG_TYPE)]
        private int? flagsBitmask;

        /// <summary>
        /// MaskOf = "samplerValue" here and Mask = "samplerValueMask" on the next field name each
        /// other by field name as strings, so renaming either field without updating the string
        /// breaks the pairing.
        /// </summary>
        [encode.annotation.IEncoderP(Order = 2, MaskOf = "samplerValue", DeviceType = encode.IDeviceType.LONG_TYPE),
         encode.annotation.IEncoder(Exclude = true)]
        private int? samplerValueMask;

        [encode.annotation.IEncoder(Exclude = true),
         encode.annotation.IEncoderP(Order = 3),
         encode.annotation.IClassEncoder(Mask = "samplerValueMask")]
        private AnalogSamplerValue samplerValue;

        ///
        /// <summary>
        /// @return the samplerValue
        /// </summary>
        public virtual AnalogSamplerValue SamplerValue
        {
            get { return samplerValue; }
            set { samplerValue = value; }
        }


        ///
        /// <summary>
        /// @return the samplerValueMask
        /// </summary>
        public int? SamplerValueMask
        {
            get { return samplerValueMask; }

            set { samplerValueMask = value; }
        }

        /// <summary>
        /// Returns the same instance as SamplerValue, typed as the interface, and null until a
        /// value is set.
        /// </summary>
        public IElrarexSamplerValue ElrarexSamplerValue
        {
            get
            {
                return samplerValue;
            }
        }

        ///
        /// <summary>
        /// @return the flagsBitmask
        /// </summary>
        public int? FlagsBitmask
        {
            get { return flagsBitmask; }
            set { flagsBitmask = value; }
        }
    }
}
