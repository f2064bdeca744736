/*
 * Picks the average out of each source type so that callers taking a ValueFinder can work on
 * averages.
 */
namespace FidoUniversal.jalroza.domain.finder
{

	public class AvgFinder : ValueFinder
	{

		public override LongSample getLongSample(ResampledValue value)
		{
			return value.avgValue;
		}

		public override double? getMeasureValue(IMeasureValueItem item)
		{
			return item.AvgValue;
		}

		protected override double? doValue(OneChMeasureItem value)
		{
			return value.Avg;
		}
	}

}
