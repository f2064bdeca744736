/*
 * Turns loaded long-chart series into drawable min, average and max curves. doExecute walks
 * availableSeries. In real-time mode it first works out the time span on screen and stores on each
 * prototype how many raw samples make one point. For each prototype, appendSeries calls
 * resampleValues, which trims the values to the time window through filterProtoValues, picks a
 * block size and hands the values to FixSerieResampler or LongSerieResampler. getSeries then
 * builds one LongChartSeries per requested curve, taking each point's value through the min, avg
 * or max finder, and accepted series go into the inherited listSeries, which doExecute resets on
 * each run.
 */
using TorneLor.utility;
using FidoUniversal.domain.js;
using FidoUniversal.jsLayer;
using GalviNia.utility;
using System;
using System.Collections.Generic;
using System.Linq;
using TorneLor.util;
using FidoUniversal.jalroza.domain;
using FidoUniversal.jalroza.domain.finder;
using FidoUniversal.jalroza.domain.mask;

namespace FidoUniversal.jalroza.operation
{
    public class GetLongChartSeries : ChartOperation<List<SimpleMeasure>>
    {
        /// <summary>
        /// One day in milliseconds.
        /// </summary>
        protected static long OFFSET_24h = 86400000L;
        protected LongChartOption options;
        /// <summary>
        /// Prototype series whose listValues are the raw points to resample; in real-time mode
        /// doExecute writes realTimePointsForSample into each of them before they are resampled.
        /// </summary>
        protected List<LongChartSeries> availableSeries;

        public GetLongChartSeries(FidoUniversal.core.CoreContext context, Message message, LongChartOption options, List<LongChartSeries> availableSeries) :
    base(context, message)
        {
            this.options = options;
            this.availableSeries = availableSeries;
        }

        /// <summary>
        /// Returns true; a series that cannot be drawn is left out of listSeries rather than
        /// failing the operation.
        /// </summary>
        protected override bool doExecute(List<SimpleMeasure> data)
        {
            bool flag = true;

            listSeries = new List<LongChartSeries>();

            long realtime_ms = 0;
            //Real TIme graph
            if (options.isTimeRealMode())
            {
                // The span is worked out once for all series, so every prototype is divided
                // against the same time window.
                realtime_ms = this.calculateRealTimeResmaplePoints();
            }

            foreach (LongChartSeries prototype in this.availableSeries)
            {
                if (options.isTimeRealMode())
                {
                    // A missing measure or TimeBase counts as one second per sample.
                    double secPerSample = prototype.measure == null || (prototype.measure.TimeBase == null) ? 1 : (double)prototype.measure.TimeBase;
                    // Raw samples covering the span, divided by the wanted point count, with
                    // integer truncation at each step. Example: a span of 3,600,000 ms with
                    // TimeBase 1 s covers 3600 samples; with sampleNumber 100 each point stands
                    // for 36 samples.
                    int pointRealTime = ((int)(realtime_ms / (secPerSample * 1000))) / options.sampleNumber;
                    prototype.realTimePointsForSample = pointRealTime;
                }

                this.appendSeries(prototype, options);
            }

            return flag;
        }

        /// <summary>
        /// Returns the span in ms the real-time chart covers. With a time bound this is the window
        /// size. Otherwise it runs from the earliest series offset to the latest series end, where
        /// a series ends at its offset plus value count × TimeBase seconds × 1000. Example: offset
        /// 1,000 ms with 120 values at TimeBase 0.5 ends at 61,000.
        /// </summary>
        private long calculateRealTimeResmaplePoints()
        {
            long totalms = 0;
            if (options.hasTimeBound())
            {
                // Both bounds are turned into ms since 1970 before subtracting.
                totalms = DateUtil.getTimeFrom1970(options.timeUBound.Value) - DateUtil.getTimeFrom1970(options.timeLBound.Value);
            }
            else
            {
                //Find Start
                long series_start = long.MaxValue;
                long series_end = long.MinValue;
                foreach (LongChartSeries series in this.availableSeries)
                {
                    long offset = series.offset;
                    if (offset < series_start)
                    {
                        series_start = offset;
                    }

                    int measureSize = series.listValues.Count;
                    double secPerSample = series.measure == null || (series.measure.TimeBase == null)? 1.0 : (double)series.measure.TimeBase;
                    long offsetEnd = (offset + (long)(measureSize * secPerSample * 1000));
                    if (offsetEnd > series_end)
                    {
                        series_end = offsetEnd;
                    }

                }
                totalms = series_end - series_start;
            }
            return totalms;
        }

        /// <summary>
        /// Builds up to three curves for one prototype, in the order max (curveID 2), avg (1), min
        /// (0). With invertSign the min and max finders swap, so the max curve takes the minimum
        /// values and the min curve the maximum ones. A null resample result adds nothing.
        /// </summary>
        private void appendSeries(LongChartSeries prototype, LongChartOption options)
        {
            ResampledValueSeries protoSerie = this.resampleValues(prototype, options);
            if (protoSerie == null)
            {
                return;
            }
            bool flag = false;
            // flag2 holds when each point stands for at most one sample and the measure is not FIX
            // and is not an IOFF measure marked as resampled-intensive. In that case only the
            // first valid curve is kept, because the avg and min steps run only while nothing has
            // been added yet. For plain samples the resampler then puts the same sample in min,
            // avg and max.
            bool flag2 = protoSerie.sampleForPoint <= 1 && (!prototype.measure.FIX && (!prototype.measure.IOFF || !prototype.measure.isMeasureCauseMaskSet(IMeasureCauseMask.CAUSE_RESAMPLED_INTENSIVE)));
            LongChartSeries series = null;

            series = getSeries(options.drawMax, 2, protoSerie, options.invertSign ? minFinder : maxFinder, prototype);
            if (isValidSeries(series))
            {
                listSeries.Add(series);
                flag = true;
            }

            // Same as !flag2 || !flag: always run unless flag2 holds and a curve was already
            // added.
            if (!flag2 || flag2 && !flag)
            {
                series = getSeries(options.drawAvg, 1, protoSerie, avgFinder, prototype);
                if (isValidSeries(series))
                {
                    listSeries.Add(series);
                    flag = true;
                }
            }

            if (!flag2 || flag2 && !flag)
            {
                series = getSeries(options.drawMin, 0, protoSerie, options.invertSign ? maxFinder : minFinder, prototype);
                if (isValidSeries(series))
                {
                    listSeries.Add(series);
                    flag = true;
                }
            }

        }

        /// <summary>
        /// A series with fewer than two points is dropped.
        /// </summary>
        private bool isValidSeries(LongChartSeries series)
        {
            return series != null && series.listValues.Count > 1;
        }

        /// <summary>
        /// Returns null when this curve's draw option is off or there is nothing to resample. The
        /// new series copies channel, offset, length and measure from the prototype. It takes one
        /// sample per resampled point through finder, and its timing fields come from the resampled
        /// series.
        /// </summary>
        private LongChartSeries getSeries(bool flag, int curveID, ResampledValueSeries series, ValueFinder finder, LongChartSeries prototype)
        {
            if (!flag || series == null)
            {
                return null;
            }
            LongChartSeries chartSeries = new LongChartSeries
            {
                channelID = prototype.channelID,
                curveID = curveID,
                offset = prototype.offset,
                seriesLength = prototype.seriesLength,
                measure = prototype.measure
            };
            List<LongSample> list = new List<LongSample>(series.listResampledValues.Count);
            ChartSeriesOption seriesOption;
            foreach (ResampledValue value in series.listResampledValues)
            {
                LongSample item = finder.getLongSample(value);
                list.Add(item);
            }
            chartSeries.listValues = list.Cast<ISampleDate>().ToList();


            if (list == null || list.Count < 1)
            {
                return null;
            }
            chartSeries.firstSampleDateTime = series.firstSampleDateTime;
            chartSeries.sampleEveryMillisec = series.sampleEveryMillisec;
            chartSeries.pointForSample = series.sampleForPoint;
            chartSeries.lastPointForSample = series.lastSampleForPoint;
            // Colour and start date come from the per-measure option. A missing or white curve
            // option leaves color null. Without a series option both keep their constructed
            // values.
            seriesOption = options.getSeriesOption(chartSeries.measure.MeasureID);
            if (seriesOption != null)
            {
                ChartCurveOption option2 = null;
                switch (curveID)
                {
                    case 0:
                        option2 = seriesOption.curveOptionMin;
                        break;

                    case 1:
                        option2 = seriesOption.curveOptionAvg;
                        break;

                    case 2:
                        option2 = seriesOption.curveOptionMax;
                        break;
                }
                if ((option2 != null) && !option2.isWhite())
                {
                    chartSeries.color = option2.color;
                }
                else
                {
                    chartSeries.color = null;
                }
                chartSeries.startDateTimeOption = seriesOption.startDateTime;
            }
            return chartSeries;
        }

        /// <summary>
        /// Returns the resampled points for one prototype. It returns null when fewer than two
        /// values lie in the window, when the values are neither ResampledValue (fix data that
        /// already has min, avg and max) nor LongSample, or when the resampler yields nothing. The
        /// type of the first value decides the path, and the later Cast calls need every value to
        /// be of that type.
        /// </summary>
        private ResampledValueSeries resampleValues(LongChartSeries prototype, LongChartOption options)
        {
            List<ISampleDate> listValues = this.filterProtoValues(prototype, options);
            if (listValues == null || listValues.Count < 2)
            {
                return null;
            }
            bool isFixFile = listValues[0].GetType() == typeof(ResampledValue);
            bool isValueFile = listValues[0].GetType() == typeof(LongSample);
            if (!isFixFile && !isValueFile)
            {
                return null;
            }
            ResampledValueSeries series = new ResampledValueSeries();
            series.firstSampleDateTime = listValues[0].getDateTime();
            int num = 1;

            // In real-time mode the block size comes from realTimePointsForSample, with a floor of
            // 1. If that would leave fewer than two points, it drops to half the value count.
            // Example: 5 values with a block of 3 give 5/3 = 1 point, so the block becomes 2. With
            // at least two values the size stays 1 or more.
            if (this.options.isTimeRealMode())
            {
                num = prototype.realTimePointsForSample;
                if (num <= 0)
                {
                    num = 1;
                }
                if (listValues.Count / num < 2)
                {
                    //not enough point, resample that point half size
                    num = listValues.Count / 2;
                }
            }
            else
            {
                // Otherwise the block size is the value count divided by sampleNumber, truncated,
                // with a floor of 1. Example: 1000 values and a sampleNumber of 300 give blocks of
                // 3. A sampleNumber of 1 or less keeps every value as its own point.
                if (options.sampleNumber > 1)
                {
                    num = listValues.Count / options.sampleNumber;
                    if (num <= 0)
                    {
                        num = 1;
                    }
                }
                if (options.ensureFixLoading && isFixFile)
                {
                    //do not resample additional fix file
                    num = 1;
                }
            }
            series.sampleForPoint = num;

            // The time between points grows with the block size: 1000 ms per sample in blocks of 3
            // gives 3000 ms. The resamplers may overwrite sampleForPoint and set
            // lastSampleForPoint on series.
            long offsetMillisec = (long)prototype.sampleEveryMillisec * num;
            series.sampleEveryMillisec = offsetMillisec;
            List<ResampledValue> output = null;
            if (isFixFile)
            {
                FixSerieResampler equalizer = new FixSerieResampler(num, listValues.Cast<ResampledValue>().ToList(), series);
                equalizer.execute();
                output = equalizer.getOutput();
            }
            else
            {
                LongSerieResampler longEqualizer = new LongSerieResampler(num, listValues.Cast<LongSample>().ToList(), series);
                longEqualizer.execute();
                output = longEqualizer.getOutput();
            }
            if (output == null || output.Count == 0)
            {
                return null;
            }
            series.listResampledValues = output;
            return series;
        }

        /// <summary>
        /// Returns all of the prototype's values when there is no time bound. With a bound it keeps
        /// only values whose absolute time, the series offset plus the value's own time, lies
        /// inside the inclusive window. A missing bound leaves that side open.
        /// </summary>
        private List<ISampleDate> filterProtoValues(LongChartSeries protoSeries, LongChartOption options)
        {
            List<ISampleDate> list = null;
            if (!options.hasTimeBound())
            {
                list = protoSeries.listValues.Cast<ISampleDate>().ToList();
            }
            else
            {
                long num = long.MinValue;
                long num2 = long.MaxValue;
                int num3 = 0;
                ISampleDate item = null;
                if (options.timeLBound.HasValue)
                {
                    num = DateUtil.getTimeFrom1970(options.timeLBound.Value);
                }
                if (options.timeUBound.HasValue)
                {
                    num2 = DateUtil.getTimeFrom1970(options.timeUBound.Value);
                }
                list = new List<ISampleDate>();
                for (int i = 0; i < protoSeries.listValues.Count; i++)
                {
                    item = protoSeries.listValues[i];
                    long currentDateTimeMillis = protoSeries.offset + item.getDateTime();
                    if (currentDateTimeMillis >= num && currentDateTimeMillis <= num2)
                    {
                        list.Add(item);
                        num3 = i;
                    }
                }
                // A single match cannot make a line, and resampleValues needs two values. So the
                // match is widened with the neighbours before and after it, where they exist. num3
                // holds the index of the last match.
                if (list.Count == 1)
                {
                    list.Clear();
                    if ((num3 - 1) >= 0)
                    {
                        item = protoSeries.listValues[num3 - 1];
                        list.Add(item);
                    }
                    item = protoSeries.listValues[num3];
                    list.Add(item);
                    if ((num3 + 1) < protoSeries.listValues.Count)
                    {
                        item = protoSeries.listValues[num3 + 1];
                        list.Add(item);
                    }
                }
            }
            return list;
        }
    }
}
