/*
 * Extends a chart series with the dual-channel measure it was built from and the sampling
 * parameters that go with its values. Series sort first by offset, then by curve, channel and
 * measure ID. Equality ignores offset and compares only curve, channel and measure ID.
 */
using System;
using System.Text;

using TorneLor.util;

namespace FidoUniversal.jalroza.domain
{
    public class LongChartSeries : ChartSeries, IComparable<LongChartSeries>
    {
        public DualChMeasureItem measure { get; set; }
        public long sampleEveryMillisec { get; set; }
        public long firstSampleDateTime { get; set; }
        public int pointForSample { get; set; }
        public int lastPointForSample { get; set; }
        public int realTimePointsForSample { get; set; }
        public DateTime startDateTimeOption { get; set; }

        public LongChartSeries(){}

        /// <summary>
        /// Empties both channel value lists of the measure and the series' own list; measure and
        /// listValues must be non-null, because only the two channel lists are null-checked.
        /// </summary>
        public void clear()
        {
            if (this.measure.ListCh1MeasureValue != null)
            {
                measure.ListCh1MeasureValue.Clear();
            }

            if (this.measure.ListCh2MeasureValue != null)
            {
                measure.ListCh2MeasureValue.Clear();
            }

            listValues.Clear();
        }

        /// <summary>
        /// Needs at least two values: a series with one sample returns false, and so does a null
        /// list.
        /// </summary>
        public bool hasValues()
        {
            return (listValues != null) && listValues.Count > 1;
        }

        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("FROM DATE TIME=").Append(DateFormatter.toLocaleDateTime(measure.FromDateTime));
            buffer.Append("\nTO DATE TIME=").Append(DateFormatter.toLocaleDateTime(measure.ToDateTime));
            buffer.Append("\nMEASURE NUMBER=").Append(measure.MeasureNumber);
            // Uses integer division, so 1500 ms shows as 1 sec.
            buffer.Append("\nSAMPLE EVERY MILLISEC=").Append(sampleEveryMillisec / 1000 + " sec");
            buffer.Append("\nFIRST SAMPLE DATE TIME=").Append(firstSampleDateTime / 1000 + " sec");
            buffer.Append("\nPOINT FOR SAMPLE=").Append(pointForSample);
            buffer.Append("\nLAST POINT FOR SAMPLE=").Append(lastPointForSample);
            buffer.Append("\n").Append(base.ToString());

            return buffer.ToString();
        }

        /// <summary>
        /// Compares offset, then curveID, then channelID, then the measures' MeasureID values, and
        /// reduces the first non-zero difference to -1 or +1. For offsets 3000 and 1000 the
        /// difference of 2000 yields +1.
        /// </summary>
        public int CompareTo(LongChartSeries o)
        {
            long value = this.offset - o.offset;

            if (value == 0)
            {
                value = this.curveID - o.curveID;

                if (value == 0)
                {
                    value = this.channelID - o.channelID;

                    if (value == 0)
                    {
                        value = this.measure.MeasureID.Value.CompareTo(o.measure.MeasureID.Value);
                    }
                }
            }

            if (value != 0)
            {
                if (value <= 0)
                {
                    return -1;
                }
                else
                {
                    return +1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Matches only objects whose runtime type is exactly LongChartSeries; offset is not
        /// compared, so two series that differ only in offset are equal here while CompareTo orders
        /// them apart.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o.GetType() == typeof(LongChartSeries))
            {
                LongChartSeries item = (LongChartSeries)o;

                if (this.curveID != item.curveID)
                {
                    return false;
                }

                if (this.channelID != item.channelID)
                {
                    return false;
                }

                // When either measure is null the measure IDs are skipped, and the series count as
                // equal on curve and channel alone.
                if (this.measure != null && item.measure != null)
                {
                    if (!this.measure.MeasureID.Equals(item.measure.MeasureID))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
    }
}
