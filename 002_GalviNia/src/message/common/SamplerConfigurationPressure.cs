/*
 * Holds the pressure-specific part of a sampler configuration as nullable integers and two
 * strings, each exposed through a plain property with no validation. Encoding is split across two
 * attributes. Nine fields carry IEncoder with Orders 1 to 9. Seven more are marked IEncoder
 * Exclude and carry IEncoderP with Orders 10 to 16 instead. The class keeps default reference
 * equality, and SamplerConfiguration.Equals does not compare this block at all.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.common
{
    public class SamplerConfigurationPressure
    {
        public virtual string DigitalOperatorCode
        {
            get { return digitalOperatorCode; }
            set { digitalOperatorCode = value; }
        }

        public virtual string AnalogOperatorCode
        {
            get { return analogOperatorCode; }
            set { analogOperatorCode = value; }
        }

        public virtual int? Smoothing
        {
            get { return smoothing; }
            set { smoothing = value; }
        }

        public virtual int? Ratio
        {
            get { return ratio; }
            set { ratio = value; }
        }
        public virtual int? DeadBand
        {
            get { return deadBand; }
            set { deadBand = value; }
        }
        public virtual int? SettlingDelay
        {
            get { return settlingDelay; }
            set { settlingDelay = value; }
        }
        /// <summary>
        /// Its field is encoded only through IEncoderP, at Order 10, because IEncoder excludes it.
        /// </summary>
        public virtual int? CommunicationDigitalID
        {
            get { return communicationDigitalID; }
            set
            {
                communicationDigitalID = value;
            }
        }
        /// <summary>
        /// The contact ranges are the first two IEncoder fields and are signed LONG, unlike the
        /// UINT, INT, BYTE and ULONG values that follow.
        /// </summary>
        public virtual int? ContactUpRange
        {
            get { return contactUpRange; }
            set { contactUpRange = value; }
        }
        public virtual int? ContactDownRange
        {
            get { return contactDownRange; }
            set { contactDownRange = value; }
        }
        public virtual int? CommunicationSamplerID
        {
            get { return communicationSamplerID; }
            set
            {
                communicationSamplerID = value;
            }
        }
        public virtual int? PulseOptionMask
        {
            get { return pulseOptionMask; }
            set { pulseOptionMask = value; }
        }
        public virtual int? PulseCountTick
        {
            get { return pulseCountTick; }
            set { pulseCountTick = value; }
        }
        public virtual int? PulseTimeUnit
        {
            get { return pulseTimeUnit; }
            set { pulseTimeUnit = value; }
        }
        public virtual int? PulseTimeLength
        {
            get { return pulseTimeLength; }
            set { pulseTimeLength = value; }
        }
        public virtual int? MaxPulsePerTime
        {
            get { return maxPulsePerTime; }
            set { maxPulsePerTime = value; }
        }
        public virtual int? DebounceTime
        {
            get { return debounceTime; }
            set { debounceTime = value; }
        }

        /// <summary>
        /// Declaration order here matches IEncoder Order 1 to 9, and each of these sets Pressure =
        /// true and Blow = false along with a DeviceType.
        /// </summary>
        [IEncoder(Order = 1, Pressure = true, Blow = false, DeviceType = IDeviceType.LONG_TYPE)]
        private int? contactUpRange;
        [IEncoder(Order = 2, Pressure = true, Blow = false, DeviceType = IDeviceType.LONG_TYPE)]
        private int? contactDownRange;
        [IEncoder(Order = 3, Pressure = true, Blow = false, DeviceType = IDeviceType.UINT_TYPE)]
        private int? communicationSamplerID;
        [IEncoder(Order = 4, Pressure = true, Blow = false, DeviceType = IDeviceType.UINT_TYPE)]
        private int? pulseOptionMask;
        [IEncoder(Order = 5, Pressure = true, Blow = false, DeviceType = IDeviceType.INT_TYPE)]
        private int? pulseCountTick;
        [IEncoder(Order = 6, Pressure = true, Blow = false, DeviceType = IDeviceType.BYTE_TYPE)]
        private int? pulseTimeUnit;
        [IEncoder(Order = 7, Pressure = true, Blow = false, DeviceType = IDeviceType.ULONG_TYPE)]
        private int? pulseTimeLength;
        [IEncoder(Order = 8, Pressure = true, Blow = false, DeviceType = IDeviceType.ULONG_TYPE)]
        private int? maxPulsePerTime;
        [IEncoder(Order = 9, Pressure = true, Blow = false, DeviceType = IDeviceType.UINT_TYPE)]
        private int? debounceTime;

        /// <summary>
        /// From here on, IEncoder Exclude = true keeps each field out of the IEncoder sequence,
        /// while IEncoderP continues the numbering from 10. A field can therefore belong to one
        /// encoding and not the other.
        /// </summary>
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 10, Pressure = true, Blow = false, DeviceType = IDeviceType.UINT_TYPE)]
        private int? communicationDigitalID;
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 11, Pressure = true, Blow = false, DeviceType = IDeviceType.UINT_TYPE)]
        private int? settlingDelay;
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 12, Pressure = true, Blow = false, DeviceType = IDeviceType.ULONG_TYPE)]
        private int? deadBand;
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 13, Pressure = true, Blow = false, DeviceType = IDeviceType.ULONG_TYPE)]
        private int? ratio;
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 14, Pressure = true, Blow = false, DeviceType = IDeviceType.ULONG_TYPE)]
        private int? smoothing;
        /// <summary>
        /// The two strings carry MaxByteSize = 8 and no DeviceType, Pressure or Blow. Their setters
        /// neither trim nor check length, so any string is stored as given.
        /// </summary>
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 15, MaxByteSize = 8)]
        private string analogOperatorCode;
        [IEncoder(Exclude = true)]
        [IEncoderP(Order = 16, MaxByteSize = 8)]
        private string digitalOperatorCode;
    }
}
