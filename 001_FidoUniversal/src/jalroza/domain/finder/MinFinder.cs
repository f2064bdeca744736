/*
 * Picks the minimum from each source the finder base reads: a resampled value's minValue, a
 * measure item's MinValue and a one-channel item's Min.
 */
namespace FidoUniversal.jalroza.domain.finder
{
    public class MinFinder : ValueFinder
    {
        public override LongSample getLongSample(ResampledValue value) {
            return value.minValue;
        }

        public override double? getMeasureValue(IMeasureValueItem item) 
        {
            return item.MinValue;
        }

        protected override double? doValue(OneChMeasureItem value) 
        {
            return value.Min;
        }
    }
}
