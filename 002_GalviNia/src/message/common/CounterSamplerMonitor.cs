/*
 * Holds one counter sampler reading as a flags bitmask, a mask, and the CounterSamplerValue the
 * mask governs. All three fields are excluded from IEncoder and ordered 1 to 3 under IEncoderP.
 * The layout matches AnalogSamplerMonitor except for the value type. ElrarexSamplerValue exposes
 * the same value through the IElrarexSamplerValue interface.
 */
namespace GalviNia.message.common
{
    public class CounterSamplerMonitor : IElrarexSamplerMonitor
    {
        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 1, DeviceType = encode.IDeviceType.LONG_TYPE)]
        private int? flagsBitmask;


        /// <summary>
        /// The MaskOf and Mask strings name the two fields by name, so renaming either field
        /// without updating the string breaks the pairing.
        /// </summary>
        [encode.annotation.IEncoderP(Order = 2, MaskOf = "samplerValue", DeviceType = encode.IDeviceType.LONG_TYPE),
         encode.annotation.IEncoder(Exclude = true)]
        private int? samplerValueMask;

        [encode.annotation.IEncoder(Exclude = true), encode.annotation.IEncoderP(Order = 3),
         encode.annotation.IClassEncoder(Mask = "samplerValueMask")]
        private CounterSamplerValue samplerValue;

        ///
        /// <summary>
        /// @return the samplerValue
        /// </summary>
        public virtual CounterSamplerValue SamplerValue
        {
            get { return samplerValue; }
            set { samplerValue = value; }
        }

        /// <summary>
        /// Returns the SamplerValue instance typed as the interface, or null while it is unset.
        /// </summary>
        public IElrarexSamplerValue ElrarexSamplerValue
        {
            get { return samplerValue; }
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
