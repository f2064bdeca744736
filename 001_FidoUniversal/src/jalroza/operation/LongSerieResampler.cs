/*
 * Reduces a list of samples to fewer chart points by grouping consecutive samples into blocks.
 * SerieResampler holds the block loop, and each subclass says how to read min, avg and max from an
 * element and how to copy input through unchanged. Callers build a resampler with the block size,
 * the values and the ResampledValueSeries to update, call execute, then read getOutput.
 */
using TorneLor.utility;
using TorneLor.util;
using FidoUniversal.jalroza.domain;
using GalviNia.utility;
using System;
using System.Collections.Generic;

namespace FidoUniversal.jalroza.operation
{
    internal abstract class SerieResampler<T> where T : ISampleDate
    {
        protected List<ResampledValue> output;
        private int resampleOnce;
        private List<T> listValues;
        private ResampledValueSeries series;

        public SerieResampler(int resampleOnce, List<T> listValues, ResampledValueSeries series)
        {
            this.output = new List<ResampledValue>();
            this.resampleOnce = resampleOnce;
            this.listValues = listValues;
            this.series = series;
        }

        /// <summary>
        /// True when there is no current min or the candidate is strictly lower, so on a tie the
        /// earlier sample is kept; swapMax mirrors this for the maximum.
        /// </summary>
        protected bool swapMin(LongSample currentMin, LongSample value)
        {
            if (currentMin == null)
            {
                return true;
            }
            return currentMin.value.CompareTo(value.value) > 0;
        }

        protected bool swapMax(LongSample currentMax, LongSample value)
        {
            if (currentMax == null)
            {
                return true;
            }
            return currentMax.value.CompareTo(value.value) < 0;
        }
        public abstract void populateOutput(List<T> input, List<ResampledValue> output);
        public abstract LongSample getMaxValue(T element);
        public abstract LongSample getAvgValue(T element);
        public abstract LongSample getMinValue(T element);

        /// <summary>
        /// With a block size of 1 or less the input is copied through as it is. Otherwise each
        /// block of resampleOnce elements gives one point: the lowest min sample, the highest max
        /// sample, and a new avg sample holding the mean of the elements' avg values. The mean is
        /// passed through MathUtil.round with 3 and timed at the block's first element. The last
        /// block may be shorter, and its size goes to lastSampleForPoint. Example: 10 values in
        /// blocks of 4 give blocks of 4, 4 and 2, so 3 points and a lastSampleForPoint of 2.
        /// </summary>
        public void execute()
        {
            if (this.resampleOnce <= 1)
            {
                series.sampleForPoint = 1;
                series.lastSampleForPoint = 1;
                this.populateOutput(listValues,output);
            }
            else
            {
                int currentCount = 0;
                LongSample minValue = null;
                double avg = 0.0;
                // Reading the first element means this branch needs a non-empty list.
                long currentTime = listValues[0].getDateTime();
                LongSample maxValue = null;
                int listCount = listValues.Count;
                for (int i = 0; i < listCount; i++)
                {
                    T element = listValues[i];
                    LongSample elementMax = this.getMaxValue(element);
                    LongSample elementAvg = this.getAvgValue(element);
                    LongSample elementMin = this.getMinValue(element);
                    currentCount++;
                    avg += elementAvg.value;
                    if (this.swapMax(maxValue, elementMax))
                    {
                        maxValue = elementMax;
                    }

                    if (this.swapMin(minValue, elementMin))
                    {
                        minValue = elementMin;
                    }

                    if (currentCount == resampleOnce || i == listCount - 1)
                    {
                        avg /= currentCount;
                        avg = MathUtil.round(avg, 3);
                        LongSample avgValue = new LongSample(avg, currentTime);
                        ResampledValue item = new ResampledValue(minValue, avgValue, maxValue);
                        output.Add(item);
                        if (i == listCount - 1)
                        {
                            series.lastSampleForPoint = currentCount;
                        }
                        else
                        {
                            // Resets after a full block, and the next block's time is the
                            // following element's.
                            minValue = null;
                            maxValue = null;
                            avg = 0.0;
                            currentTime = listValues[i + 1].getDateTime();
                            currentCount = 0;
                        }
                    }
                }
            }
        }

        public List<ResampledValue> getOutput()
        {
            return output;
        }
    }
    /// <summary>
    /// Fix data already carries min, avg and max for each element, and these are read as stored.
    /// </summary>
    internal class FixSerieResampler : SerieResampler<ResampledValue>
    {
        public FixSerieResampler(int resampleOnce, List<ResampledValue> listValues, ResampledValueSeries series) : base(resampleOnce,listValues,series)
        {
        }

        public override LongSample getAvgValue(ResampledValue element)
        {
            return element.avgValue;
        }

        public override LongSample getMaxValue(ResampledValue element)
        {
            return element.maxValue;
        }

        public override LongSample getMinValue(ResampledValue element)
        {
            return element.minValue;
        }

        public override void populateOutput(List<ResampledValue> input, List<ResampledValue> output)
        {            
            List<ResampledValue> list = CollectionUtility.convertList<ResampledValue, ResampledValue>(input, element => element);
            if (list != null && list.Count > 0)
            {
                output.AddRange(list);
            }
        }

    }
    /// <summary>
    /// A plain sample acts as its own min, avg and max. Without resampling, each sample becomes a
    /// point with that same sample in all three places.
    /// </summary>
    internal class LongSerieResampler : SerieResampler<LongSample>
    {


        public LongSerieResampler(int resampleOnce, List<LongSample> listValues, ResampledValueSeries series) : base(resampleOnce, listValues, series)
        {
        }

        public override LongSample getAvgValue(LongSample element)
        {
            return element;
        }

        public override LongSample getMaxValue(LongSample element)
        {
            return element;
        }

        public override LongSample getMinValue(LongSample element)
        {
            return element;
        }

        public override void populateOutput(List<LongSample> input, List<ResampledValue> output)
        {
            List<ResampledValue> list = CollectionUtility.convertList<LongSample, ResampledValue>(input, element => new ResampledValue(element, element, element));
            if (list != null && list.Count > 0)
            {
                output.AddRange(list);
            }
        }
    }
}
