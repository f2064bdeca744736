/*
 * Aggregates samples that each already hold a min, average and max, plus out-of-range times and a
 * dispersion value, through the base class pipeline. Extremes take the sample min and max, the
 * mean takes the sample averages, and the times and dispersion are summed.
 */
namespace FidoUniversal.jalroza.util
{

	using MeasureItem = FidoUniversal.jalroza.domain.MeasureItem;
	using FixMeasureValueItem = FidoUniversal.jalroza.domain.FixMeasureValueItem;
	using OneChMeasureItem = FidoUniversal.jalroza.domain.OneChMeasureItem;
	using MathUtil = TorneLor.util.MathUtil;
	using TorneLor.utility;
	using System.Collections.Generic;

	public class CalculateListFixMeasureValue : CalculateListBaseMeasureValue<FixMeasureValueItem>
	{

		protected internal double sumValue;
		protected internal double sumSqmValue; //VARIANZA
		protected internal double tempMinOutRangeTime;
		protected internal double tempMaxOutRangeTime;

		public CalculateListFixMeasureValue(IList<FixMeasureValueItem> list, MeasureItem measure, OneChMeasureItem channel) : base(list, measure, channel)
		{
		}

		protected internal override void initializeResult()
		{
			sumValue = 0;
			sumSqmValue = 0;
			tempMinOutRangeTime = 0;
			tempMaxOutRangeTime = 0;
		}

		protected internal override void terminateResult()
		{
			// sqmValue becomes the plain mean of the per-sample sqm values.
			avgValue = sumValue / measureNumber;
			sqmValue = sumSqmValue / measureNumber; //DEV STANDARD
		}

		protected internal override void processValue(FixMeasureValueItem sample, int cnt)
		{
			//CALCULATING THE MODAL AND MODE
			double minValueSample = (double)sample.MinValue;
			double avgValueSample = (double)sample.AvgValue;
			double maxValueSample = (double)sample.MaxValue;
			putModeValue(minValueSample);
			putModeValue(avgValueSample);
			// All three values go into the histogram, so modeValuesCount grows by three per
			// sample.
			putModeValue(maxValueSample);
			// ---------------
			double minOutTimeSample = (double)sample.MinOutTime;
			double maxOutTimeSample = (double)sample.MaxOutTime;
			double sqmValueSample = (double)sample.SqmValue;
			System.DateTime fromTime = measure.FromDateTime;
			double delta = cnt * (timeBase * 1000);

			double min = MathUtil.swapMin(minValue, minValueSample);
			// The date moves only when swapMin's result differs from the current minimum.
			if (min != minValue)
			{
				minValue = min;
				minDate = fromTime.AddMilliseconds(delta);
			}
			double max = MathUtil.swapMax(maxValue, maxValueSample);
			if (max != maxValue)
			{
				maxValue = max;
				maxDate = fromTime.AddMilliseconds(delta);
			}

			//others
			sumValue += avgValueSample;
			sumSqmValue += sqmValueSample;
			// Times are summed as given, with no continuity limit; the once-out counters are not
			// touched here and stay 0.
			sumMinOutRangeTime += minOutTimeSample;
			minOutRangeTime += minOutTimeSample;
			sumMaxOutRangeTime += maxOutTimeSample;
			maxOutRangeTime += maxOutTimeSample;
		}
	}

}
