/*
 * Base for finders that pick one value from measure items, resampled values or one-channel items,
 * with subclasses supplying each pick. getValue turns NaN into null, and notZero separately drops
 * zeros while excludeZero, true by default, holds.
 */
using System;

namespace FidoUniversal.jalroza.domain.finder
{
    /*
    * General search value in measure, resample, or aggregation value
    */
    public abstract class ValueFinder
    {
        public bool excludeZero { get; set; }

        public ValueFinder()
        {
            excludeZero = true;
        }

        public double? getValue(OneChMeasureItem value)
        {
            double? measureValue = doValue(value);

            if (measureValue != null && Double.IsNaN(measureValue.Value))
            {
                measureValue = null;
            }

            return measureValue;
        }

        protected abstract double? doValue(OneChMeasureItem value);

        public abstract double? getMeasureValue(IMeasureValueItem item);

        public abstract LongSample getLongSample(ResampledValue value);

        /// <summary>
        /// getValue does not apply this. With excludeZero true, 0 gives null and 0.5 passes.
        /// </summary>
        public double? notZero(double? value)
        {
            if (excludeZero && value != null && value.Value == 0) 
            {                
                return null;
            }

            return value;
        }
    }
}
