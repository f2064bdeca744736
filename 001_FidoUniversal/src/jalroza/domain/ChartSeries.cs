/*
 * Base data for one plotted curve: its legend, channel, curve, color, the list of timed samples,
 * and an offset and length in milliseconds, as the seconds shown by ToString imply.
 */
using System.Collections.Generic;
using System.Text;

namespace FidoUniversal.jalroza.domain
{
    public class ChartSeries
    {
        public string legend {get;set;}
        public int channelID {get;set;}
        public int curveID {get;set;}
        public long offset { get; set; }
        public long seriesLength { get; set; }
        public string color { get; set; }
        public List<ISampleDate> listValues { get; set; }
        bool showLegend {get;set;}

        public ChartSeries()
        {
            showLegend = true;
        }

        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            // Divides by 1000d to show fractional seconds: an offset of 2500 prints as 2.5 sec.
            buffer.Append("offset=").Append(offset / 1000d).Append(" sec");
            buffer.Append("\nseriesLength=").Append(seriesLength / 1000d).Append(" sec");
            buffer.Append("\nlistValues=");

            if (listValues != null)
            {
                buffer.Append( listValues.ToString()) ;
            }
            else
            {
                buffer.Append("EMPTY SERIES");
            }
            
            return buffer.ToString();
        }

        /// <summary>
        /// Counts the samples, giving 0 rather than failing when the list is null.
        /// </summary>
        public int getSeriesSize()
        {
            if (listValues != null)
            {
                return listValues.Count;
            }

            return 0;
        }

        /// <summary>
        /// Subtracts amount from offset; a negative amount moves the offset forward.
        /// </summary>
        public void decOffset(long amount)
        {
            this.offset -= amount;
        }
    }
}
