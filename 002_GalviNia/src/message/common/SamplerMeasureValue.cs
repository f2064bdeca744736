/*
 * Carries one sampled reading, a unit and a value, plus the point code, sampler input ID and
 * address that say where it came from. Only unit and value are tagged for encoding, at Orders 1
 * and 2; the identifying fields are excluded. Instances sort by point and then by sampler,
 * ignoring unit and value. CurrentMeasure casts unit to int, so reading it while unit is null
 * throws InvalidOperationException.
 */
using TorneLor.utility;
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.id;

namespace GalviNia.message.common
{
    public class SamplerMeasureValue : IComparable<SamplerMeasureValue>
    {
        public SamplerMeasureValue() {
        }

        public SamplerMeasureValue(int? unit, int? value) {
            this.unit = unit;
            this.value = value;
        }

        /// <summary>
        /// Leaves value null, so Value reads null until it is set.
        /// </summary>
        public SamplerMeasureValue(string point, int? unit) {
            this.point = point;
            this.unit = unit;
        }

        /// <summary>
        /// Unit of sampled value.
        /// </summary>
        public virtual int? Unit
        {
            get { return unit; }
            set { this.unit = value; }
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
        /// Sampler point code.
        /// </summary>
        public virtual string Point
        {
            get { return point; }
            set { point = value; }
        }

        /// <summary>
        /// Sampler input ID.
        /// </summary>
        public virtual int? Sampler
        {
            get { return sampler; }
            set { sampler = value; }
        }

        /// <summary>
        /// Sampler address.
        /// </summary>
        public virtual string Address
        {
            get { return address; }
            set { address = value; }
        }

        /// <summary>
        /// Whether it is a current value with current unit.
        /// </summary>
        public virtual bool CurrentMeasure { get { return IMeasureUnit.isCurrentUnit((int)unit); } }

        /// <summary>
        /// Point is compared first, and its result is passed into the Sampler comparison. Unit,
        /// value and address take no part in ordering. A null argument throws
        /// NullReferenceException when o.Point is read.
        /// </summary>
        public virtual int CompareTo(SamplerMeasureValue o) {
            int c;
            c = CompareUtility.compare(0, Point, o.Point);
            c = CompareUtility.compare(c, Sampler, o.Sampler);
            return c;
        }

        [IEncoder(Exclude = true)]
        private string address;
        [IEncoder(Exclude = true)]
        private string point;
        [IEncoder(Exclude = true)]
        private int? sampler;
        [IEncoder(Order = 1, DeviceType = IDeviceType.BYTE_TYPE)]
        private int? unit;
        [IEncoder(Order = 2, DeviceType = IDeviceType.LONG_TYPE)]
        private int? value;
    }
}
