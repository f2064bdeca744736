/*
 * Picks the maximum from a ResampledValue, an IMeasureValueItem or a OneChMeasureItem for callers
 * that take a ValueFinder.
 */
namespace FidoUniversal.jalroza.domain.finder
{

	public class MaxFinder : ValueFinder
	{

		public override LongSample getLongSample(ResampledValue value)
		{
			return value.maxValue;
		}

		public override double? getMeasureValue(IMeasureValueItem item)
		{
			return item.MaxValue;
		}

		protected override double? doValue(OneChMeasureItem value)
		{
			return value.Max;
		}
	}
}
