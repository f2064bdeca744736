/*
 * Aggregates raw single-value samples. The class tracks min and max with their dates, the mean and
 * a standard deviation from the mean of squares. For each threshold it counts out-of-range
 * episodes and the out-of-range time that falls in runs long enough to pass the continuity limit.
 */
namespace FidoUniversal.jalroza.util
{

    using MeasureItem = domain.MeasureItem;
    using MeasureValueItem = domain.MeasureValueItem;
    using OneChMeasureItem = domain.OneChMeasureItem;
    using MathUtil = TorneLor.util.MathUtil;
    using TorneLor.utility;
    using System.Collections.Generic;
    using System;

    public class CalculateListMeasureValue : CalculateListBaseMeasureValue<MeasureValueItem>
    {

        protected internal double sumValue;
        protected internal double sumSqmValue; //VARIANZA
        protected internal double tempMinOutRangeTime;
        protected internal double tempMaxOutRangeTime;

        /// <summary>
        /// Whether the previous sample was out of range, so a run counts as one episode.
        /// </summary>
        private bool lastMinOutRange = false;
        private bool lastMaxOutRange = false;

        public CalculateListMeasureValue(IList<MeasureValueItem> list, MeasureItem measure, OneChMeasureItem channel) : base(list, measure, channel)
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
            // Closes a run still open after the last sample.
            if (tempMinOutRangeTime >= this.MinContinuativeLimit)
            {
                minOutRangeTime += tempMinOutRangeTime;
            }
            if (tempMaxOutRangeTime >= this.MaxContinuativeLimit)
            {
                maxOutRangeTime += tempMaxOutRangeTime;
            }

            avgValue = sumValue / measureNumber;
            // The square root of (mean of squares minus squared mean); for samples 2 and 4 this is
            // sqrt(10 - 9) = 1.
            sqmValue = Math.Pow(sumSqmValue - Math.Pow(avgValue, 2), 0.5); //DEV STANDARD
        }

        protected internal override void processValue(MeasureValueItem sample, int cnt)
        {
            if (!(sample.Value.HasValue))
            {
                throw new Exception("MEASUREID " + measure.MeasureID + " OF POINTID " + measure.PointID + " HAVE NULL-VALUES!");
            }

            double value = (double)sample.Value;

            //CALCULATING THE MODAL AND MODE
            putModeValue(value);
            // ---------------

            System.DateTime fromTime = measure.FromDateTime;
            double delta = cnt * (timeBase * 1000);

            double min = MathUtil.swapMin(minValue, value);
            if (min != minValue)
            {
                minValue = min;
                minDate = fromTime.AddMilliseconds(delta);
            }
            double max = MathUtil.swapMax(maxValue, value);
            if (max != maxValue)
            {
                maxValue = max;
                maxDate = fromTime.AddMilliseconds(delta);
            }

            //others
            sumValue += value;
            // measureNumber already holds the count, so this sum ends as the mean of squares.
            sumSqmValue += (Math.Pow(value, 2) / measureNumber);

            bool stableThreshold = (minThreshold == maxThreshold);
            // When both thresholds are 0, no out-of-range tracking happens. When they are equal
            // and nonzero, episodes are counted but no time.
            if (stableThreshold && minThreshold == 0)
            {
                return;
            }

            if (value < minThreshold)
            {
                // An episode is counted only on entering the range: below, below, inside, below
                // counts 2.
                if (!lastMinOutRange)
                {
                    onceMinOutRange++;
                }
                this.lastMaxOutRange = false;
                this.lastMinOutRange = true;
            }
            else if (value > maxThreshold)
            {
                if (!lastMaxOutRange)
                {
                    onceMaxOutRange++;
                }
                this.lastMaxOutRange = true;
                this.lastMinOutRange = false;
            }
            else
            {
                this.lastMaxOutRange = false;
                this.lastMinOutRange = false;
            }

            if (!stableThreshold && value < minThreshold)
            {
                //for ogni sample fuori range fa ++ incremento la somma e la temp
                sumMinOutRangeTime += timeBase;
                tempMinOutRangeTime += timeBase;
                return;
            }
            else
            {
                //SE FUORI DAL RANGE E' ESATTO O PIU GRANDE DEL LIMIT
                //for ogni sample IN RANGE resetta la temp
                if (tempMinOutRangeTime >= this.MinContinuativeLimit)
                {
                    minOutRangeTime += tempMinOutRangeTime;
                }
                tempMinOutRangeTime = 0;
            }

            if (!stableThreshold && value > maxThreshold)
            {
                sumMaxOutRangeTime += timeBase;
                tempMaxOutRangeTime += timeBase;
            }
            else
            {
                //SE FUORI DAL RANGE E' ESATTO O PIU GRANDE DEL LIMIT
                if (tempMaxOutRangeTime >= this.MaxContinuativeLimit)
                {
                    maxOutRangeTime += tempMaxOutRangeTime;
                }
                tempMaxOutRangeTime = 0;
            }
        }
    } //Class CalculateListMeasureValue

} //Namespace
