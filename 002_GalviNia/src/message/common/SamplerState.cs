/*
 * Holds a sampler's latest unit and value together with the next start and stop times of common
 * and intensive sampling, identified by sampler and device IDs. Encoding covers unit, value and
 * the four times, at Orders 1 to 6 with the times as DATETIME. samplerID is excluded from
 * IEncoder, and deviceID is excluded from both IEncoder and IEncoderP. cloneSampler builds a new
 * instance field by field through the setters.
 */
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.common {
    public class SamplerState {

        /// <summary>
        /// Measure unit.
        /// </summary>
        public virtual int? Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        /// <summary>
        /// Sampled value.
        /// </summary>
        public virtual int? Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Next start date of sampling.
        /// </summary>
        public virtual DateTime? NextCommonStart
        {
            get { return nextCommonStart; }
            set { nextCommonStart = value; }
        }

        /// <summary>
        /// Stop date of sampling.
        /// </summary>
        public virtual DateTime? NextCommonStop
        {
            get { return nextCommonStop; }
            set { nextCommonStop = value; }
        }

        /// <summary>
        /// Next start date of intensive sampling.
        /// </summary>
        public virtual DateTime? NextIntensiveStart
        {
            get { return nextIntensiveStart; }
            set { nextIntensiveStart = value; }
        }

        /// <summary>
        /// Stop date of intensive sampling.
        /// </summary>
        public virtual DateTime? NextIntensiveStop
        {
            get { return nextIntensiveStop; }
            set { nextIntensiveStop = value; }
        }

        /// <summary>
        /// Sampler ID.
        /// </summary>
        public virtual int? SamplerID
        {
            get { return samplerID; }
            set { samplerID = value; }
        }

        /// <summary>
        /// Device ID.
        /// </summary>
        public virtual int? DeviceID
        {
            get { return deviceID; }
            set { deviceID = value; }
        }

        /// <summary>
        /// Clone.
        /// </summary>
        /// <returns></returns>
        public virtual SamplerState cloneSampler() {
            // Copies every field except deviceID, so the clone's DeviceID is null whatever this
            // instance holds. All copied values are nullable value types, so later changes to
            // either object do not reach the other.
            SamplerState sampler = new SamplerState();
            sampler.NextCommonStart = this.nextCommonStart;
            sampler.NextCommonStop = this.nextCommonStop;
            sampler.NextIntensiveStart = this.nextIntensiveStart;
            sampler.NextIntensiveStop = this.nextIntensiveStop;
            sampler.SamplerID = this.samplerID;
            sampler.Unit = this.unit;
            sampler.Value = this.value;
            return sampler;
        }

        /// <summary>
        /// These fields have no access modifier and are therefore private, so the properties are
        /// the only way in from outside.
        /// </summary>
        [IEncoder(Exclude = true)]
        int? samplerID;

        [IEncoder(Order = 1, DeviceType = IDeviceType.BYTE_TYPE)]
        int? unit;

        [IEncoder(Order = 2, DeviceType = IDeviceType.LONG_TYPE)]
        int? value;

        [IEncoder(Order = 3, DeviceType = IDeviceType.DATETIME_TYPE)]
        DateTime? nextCommonStart;

        [IEncoder(Order = 4, DeviceType = IDeviceType.DATETIME_TYPE)]
        DateTime? nextCommonStop;

        [IEncoder(Order = 5, DeviceType = IDeviceType.DATETIME_TYPE)]
        DateTime? nextIntensiveStart;

        [IEncoder(Order = 6, DeviceType = IDeviceType.DATETIME_TYPE)]
        DateTime? nextIntensiveStop;

        /// <summary>
        /// Excluded from both attribute sets and not copied by cloneSampler, so it lives only on
        /// the instance where it was set.
        /// </summary>
        [IEncoder(Exclude = true), IEncoderP(Exclude = true)]
        int? deviceID;
    }
}
