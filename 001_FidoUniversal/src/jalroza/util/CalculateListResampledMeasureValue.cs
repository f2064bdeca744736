/*
 * Aggregates resampled samples, each holding an interval min, average and max. Only the average
 * feeds the mode and mean, and the standard deviation is set to 0. An interval counts as out of
 * range only when it lies entirely past a threshold, and it adds one timeBase with no continuity
 * limit.
 */
namespace FidoUniversal.jalroza.util
{

    using MeasureItem = domain.MeasureItem;
    using ResampledMeasureValueItem = domain.ResampledMeasureValueItem;
    using OneChMeasureItem = domain.OneChMeasureItem;
    using MathUtil = TorneLor.util.MathUtil;
    using TorneLor.utility;
    using System.Collections.Generic;
    using System;

    public class CalculateListResampledMeasureValue : CalculateListBaseMeasureValue<ResampledMeasureValueItem>
    {

        /// <summary>
        /// Whether the previous interval was out of range, so consecutive out-of-range intervals
        /// count as one episode.
        /// </summary>
        private bool lastMinOutRange = false;
        private bool lastMaxOutRange = false;

        protected internal double sumValue;
        protected internal double sumSqmValue; //VARIANZA
        protected internal double tempMinOutRangeTime;
        protected internal double tempMaxOutRangeTime;

        public CalculateListResampledMeasureValue(IList<ResampledMeasureValueItem> list, MeasureItem measure, OneChMeasureItem channel) : base(list, measure, channel)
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
            avgValue = sumValue / measureNumber;
            sqmValue = 0; //DEV STANDARD
        }

        protected internal override void processValue(ResampledMeasureValueItem sample, int cnt)
        {
            double minValueSample = (double)sample.MinValue;
            double avgValueSample = (double)sample.AvgValue;
            double maxValueSample = (double)sample.MaxValue;

            //CALCULATING THE MODAL AND MODE
            putModeValue(avgValueSample);
            // ---------------
            System.DateTime fromTime = measure.FromDateTime;
            double delta = cnt * (timeBase * 1000);

            double min = MathUtil.swapMin(minValue, minValueSample);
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

            // for accumulated time set sampling time
            //for ogni sample fuori range fa ++ incremento la contatore, senno se gia presente nn fare nulla
            double minThreshold = this.minThreshold;
            double maxThreshold = this.maxThreshold;

            // The whole interval is below only if even its max is under minThreshold; the early
            // return skips the above-max check.
            if (maxValueSample < minThreshold)
            {
                if (!lastMinOutRange)
                {
                    onceMinOutRange++;
                }
                this.lastMaxOutRange = false;
                this.lastMinOutRange = true;
                minOutRangeTime += timeBase;
                return;
            }

            // The whole interval is above only if even its min is over maxThreshold.
            if (minValueSample > maxThreshold)
            {
                if (!lastMaxOutRange)
                {
                    onceMaxOutRange++;
                }
                this.lastMaxOutRange = true;
                this.lastMinOutRange = false;
                this.maxOutRangeTime += timeBase;
                return;
            }
            // An interval that straddles or sits inside the range ends both runs.
            this.lastMaxOutRange = false;
            this.lastMinOutRange = false;
        }
    } //Class CalculateListResampledMeasureValue

} //Namespace
