/*
 * Loads the downloaded measures of the current action and turns each chartable one into a
 * LongChartSeries per requested channel, collected in the inherited listSeries. doExecute filters
 * measures by options.listMeasureID, converts them with FidoDomainConverter, picks a time offset
 * for each, and calls ensureMeasure. ensureMeasure loads the measure files and hands each
 * channel's values to EnsureLongChartSeries. Outside real-time mode, measures from different days
 * get an offset built on OFFSET_24h, and some series are then moved back a day relative to the
 * first. doExecute returns false with listSeries null when no measure passes the filter or no
 * series is built.
 */
using TorneLor.utility;
using FidoUniversal.domain.js;
using FidoUniversal.jsLayer;
using FidoUniversal.jalroza.domain.id;
using FidoUniversal.jalroza.util;
using GalviNia.utility;
using System;
using System.Collections.Generic;
using System.Linq;
using TorneLor.util;
using FidoUniversal.jalroza.domain;
using FidoUniversal.utility;

namespace FidoUniversal.jalroza.operation
{
    public class LoadLongChartSeries : ChartOperation<List<SimpleMeasure>>
    {
        /// <summary>
        /// One day in milliseconds.
        /// </summary>
        protected static long OFFSET_24h = 86400000L;
        protected LongChartOption options;

        public LoadLongChartSeries(FidoUniversal.core.CoreContext context, Message message, LongChartOption options) :
            base(context, message)
        {
            this.options = options;
        }

        protected override bool doExecute(List<SimpleMeasure> data)
        {
            FidoUniversal.domain.ReviewAction currentAction = context.currentAction;
            listSeries = new List<LongChartSeries>();
            HashMap<int, int?> filterHashMap = null;
            // Lookup of the wanted measure IDs. Without a list every measure is taken, and a
            // measure with no ID also passes the filter.
            if (options.listMeasureID != null)
            {
                filterHashMap = CollectionUtility.getHashMap<int, int?>(options.listMeasureID, measureID => measureID.Value);
            }
            this.getMoveFilter(options);
            bool flag = false;
            List<DualChMeasureItem> list = new List<DualChMeasureItem>();
            foreach (FidoUniversal.domain.FidoMeasure fidoMeasure in currentAction.ListDownloadedMeasures)
            {
                if (filterHashMap != null && fidoMeasure.MeasureID.HasValue && !filterHashMap.ContainsKey(fidoMeasure.MeasureID.Value))
                {
                    continue;
                }
                DualChMeasureItem item = FidoDomainConverter.toDualChMeasureItem(fidoMeasure, true);
                list.Add(item);
            }
            if (list.Count == 0)
            {
                listSeries = null;
                return false;
            }
            // isSameDay reads the first item, which the empty check above guarantees.
            flag = this.isSameDay(list);
            foreach (DualChMeasureItem measure in list) {                     

                long currentOffset = 0;
                // Same-day and real-time charts place series at absolute ms since 1970, taken from
                // the series option's startDateTime when there is one and otherwise from the
                // measure's start. In other cases the offset is OFFSET_24h plus what
                // DateUtility.getTimeMillisec returns for the start time.
                if (flag || options.isTimeRealMode())
                {
                    ChartSeriesOption seriesOption = options.getSeriesOption(measure.MeasureID);
                    if (seriesOption != null) {
                        currentOffset = DateUtil.getTimeFrom1970(seriesOption.startDateTime);
                    }
                    else {
                        currentOffset = DateUtil.getTimeFrom1970(measure.FromDateTime);
                    }
                }
                else
                {
                    currentOffset = OFFSET_24h + DateUtility.getTimeMillisec(measure.FromDateTime);
                }
                // Only measures that IChartable accepts for their type and cause mask get series.
                bool isInChannel = IChartable.isChartable(measure.MeasureTypeID, measure.MeasureCauseMask);
                if (isInChannel)
                {
                    this.ensureMeasure(measure, options, currentOffset);
                }
            }
            if (listSeries == null || listSeries.Count == 0)
            {
                listSeries = null;
                return false;
            }
            //Adjust mutiple date (if startTime > 24h that create points outside the first row. we remove this point so that the chart plots fine
            if (!flag)
            {
                if (!options.isTimeRealMode())
                {
                    // Every later series is compared with the first one in the set's order; num2
                    // and num3 stay fixed as that first series' start and end.
                    OrderSet<LongChartSeries> set = new OrderSet<LongChartSeries>();
                    set.addAll(listSeries);
                    SortedSet<LongChartSeries>.Enumerator enumerator = set.GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        ChartSeries current = enumerator.Current;
                        long num2 = current.offset;
                        long num3 = (num2 + current.seriesLength);
                        while (enumerator.MoveNext())
                        {
                            ChartSeries current2 = enumerator.Current;
                            long num4 = current2.offset;
                            long num5 = num4 + current2.seriesLength;
                            long num6 = (num4 - num2) + (num5 - num4);
                            // num6 equals end2 - start1, so the test reduces to length1 < 2 ×
                            // (start2 - start1). A series that starts more than half the first
                            // series' length after it is passed to decOffset with one day.
                            // Example: the first at 0 with length 1000, the second at 600: 1000 <
                            // 1200, so the second one is moved.
                            if ((((num5 - num4) - (num4 - num2)) + (num3 - num2)) < num6)
                            {
                                current2.decOffset(OFFSET_24h);
                            }
                        }
                        set.Clear();
                        set = null;
                    }
                    enumerator.Dispose();
                }
            }
            return true;
        }


        /// <summary>
        /// Loads the measure's files for the chosen channel and builds one series per selected
        /// channel. Returns false, adding nothing, when there are no files or fewer than two
        /// values.
        /// </summary>
        private bool ensureMeasure(DualChMeasureItem measure, LongChartOption options, long currentOffset)
        {
            measure.load(context.FileSystem, options.channelID);
            if (!measure.hasFiles() || measure.MeasureValueSize < 2)
            {
                return false;
            }
            if (options.ensureRegAsMin && measure.timeBase.Value == 1d)
            {
                bool reg = measure.REG;
            }
            long sampleEveryTimeMS = OFFSET_24h;
            long offsetMS;
            long measureDurationMS;
            int channelID;
            bool ch1, ch2;
            // TimeBase is in seconds per sample, so this is ms per sample. Multiplied by
            // measureNumber it gives the series length; for example, 60 s and 1440 samples give
            // 86,400,000 ms. When measureNumber is 0 or less the length stays at one day.
            offsetMS = (long)(measure.TimeBase * 1000);
            measureDurationMS = (long)measure.measureNumber;
             if (measureDurationMS > 0)
            {
                sampleEveryTimeMS = offsetMS * measureDurationMS;
            }
            
            
            channelID = options.channelID;
            // BOTH_CHANNELS selects both channels, which gives up to two series for the measure.
            ch1 = channelID == MeasureReader.BOTH_CHANNELS || channelID == MeasureReader.FIRST_CHANNEL;
            ch2 = channelID == MeasureReader.BOTH_CHANNELS || channelID == MeasureReader.SECOND_CHANNEL;
            if (ch1)
            {
                // The per-sample ms goes in as sampleEveryMillisec and the computed length as
                // seriesLength.
                EnsureLongChartSeries ch1Ensurer = new EnsureLongChartSeries(MeasureReader.FIRST_CHANNEL, measure, measure.listCh1MeasureValue, offsetMS, currentOffset, sampleEveryTimeMS);
                LongChartSeries series = ch1Ensurer.execute();
                if (series != null)
                {
                    listSeries.Add(series);
                }
            }
            if (ch2)
            {
                EnsureLongChartSeries ch2Ensurer = new EnsureLongChartSeries(MeasureReader.SECOND_CHANNEL, measure, measure.listCh2MeasureValue, offsetMS, currentOffset, sampleEveryTimeMS);
                LongChartSeries series = ch2Ensurer.execute();
                if (series != null)
                {
                    listSeries.Add(series);
                }
            }
            // The raw value lists are emptied and detached from the measure once the series hold
            // their own converted samples.
            measure.listCh1MeasureValue.Clear();
            measure.listCh1MeasureValue = null;
            measure.listCh2MeasureValue.Clear();
            measure.listCh2MeasureValue = null;
            return true;
        }

        /// <summary>
        /// Compares each measure's start date, with the time set to midnight, against the first
        /// one's. Returns true when all match or only one measure is given. The list must not be
        /// empty.
        /// </summary>
        private bool isSameDay(List<DualChMeasureItem> listMeasures)
        {
            bool flag = true;
            DateTime from = listMeasures[0].FromDateTime;
            from = DateUtil.setTime(from, 0, 0, 0);
            for (int i = 1; i < listMeasures.Count; i++)
            {
                DateTime to = listMeasures[i].FromDateTime;
                to = DateUtil.setTime(to, 0, 0, 0);
                if (DateUtil.getTimeFrom1970(from) != DateUtil.getTimeFrom1970(to))
                {
                    flag = false;
                    break;
                }
            }
            return flag;
        }
    }

    /// <summary>
    /// Builds the LongChartSeries for one channel of one measure from that channel's raw value
    /// list.
    /// </summary>
    internal class EnsureLongChartSeries
    {
        private int channelID;
        private DualChMeasureItem measure;
        private System.Collections.IList listMeasures;
        private long sampleEveryMillisec;
        private long currentOffset;
        private long seriesLength;

        public EnsureLongChartSeries(int channelID, DualChMeasureItem measure, System.Collections.IList listMeasures, long sampleEveryMillisec, long currentOffset, long seriesLength)
        {
            this.channelID = channelID;
            this.measure = measure;
            this.listMeasures = listMeasures;
            this.sampleEveryMillisec = sampleEveryMillisec;
            this.currentOffset = currentOffset;
            this.seriesLength = seriesLength;
        }

        /// <summary>
        /// Returns null when the list is missing, empty or of an item type getListValues does not
        /// handle.
        /// </summary>
        public LongChartSeries execute()
        {
            List<ISampleDate> listValues = this.getListValues(listMeasures);
            if (listValues == null || listMeasures.Count == 0)
            {
                return null;
            }
            
            LongChartSeries lcSeries = new LongChartSeries
            {
                channelID = channelID,
                sampleEveryMillisec = sampleEveryMillisec,
                offset = currentOffset,
                seriesLength = seriesLength,
                measure = measure,
                listValues = listValues
            };
            
            return lcSeries;
        }

        protected List<ISampleDate> getListValues(System.Collections.IList listMeasures)
        {
            if (listMeasures == null || listMeasures.Count == 0)
            {
                return null;
            }
            List<ISampleDate> listValues = null;
            if (listMeasures[0].GetType() == typeof(FixMeasureValueItem))
            {
                listValues = new List<ISampleDate>();
                foreach (FixMeasureValueItem item in listMeasures)
                {
                    // Each nullable value is read with .Value, which throws when it is unset.
                    LongSample min = new LongSample(item.MinValue.Value, item.Offset);
                    LongSample avg = new LongSample(item.AvgValue.Value, item.Offset);
                    LongSample max = new LongSample(item.MaxValue.Value, item.Offset);
                    LongSample sqm = new LongSample(item.SqmValue.Value, item.Offset);
                    ResampledValue value = new ResampledValue(min, avg, max);
                    value.sqmValue = sqm;
                    listValues.Add(value);
                }
            }
            else if (listMeasures[0].GetType() == typeof(ResampledMeasureValueItem))
            {
                listValues = new List<ISampleDate>();
                foreach (ResampledMeasureValueItem item in listMeasures)
                {
                    LongSample min = new LongSample(item.MinValue.Value, item.Offset);
                    LongSample avg = new LongSample(item.AvgValue.Value, item.Offset);
                    LongSample max = new LongSample(item.MaxValue.Value, item.Offset);
                    ResampledValue value = new ResampledValue(min, avg, max);
                    listValues.Add(value);
                }
            }
            else if (listMeasures[0].GetType() == typeof(MeasureValueItem))
            {
                listValues = new List<ISampleDate>();
                foreach (MeasureValueItem item in listMeasures)
                {
                    LongSample min = new LongSample(item.Value.Value, item.Offset);
                    listValues.Add(min);
                }
            }
            return listValues;
        }
    }
}
