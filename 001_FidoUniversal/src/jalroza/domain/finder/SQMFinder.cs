/*
 * Picks the sqm value from resampled and channel data. IMeasureValueItem has none, so
 * getMeasureValue always returns null.
 */
namespace FidoUniversal.jalroza.domain.finder
{

	public class SQMFinder : ValueFinder
	{

		public override LongSample getLongSample(ResampledValue value)
		{
			return value.sqmValue;
		}

		public override double? getMeasureValue(IMeasureValueItem item)
		{
			return null;
		}

		protected override double? doValue(OneChMeasureItem value)
		{
			return value.Sqm;
		}
	}
}
