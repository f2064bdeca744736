/*
 * Groups min, avg and max samples, plus an sqm sample that can only be set through its property,
 * which together form one resampled point. Its time comes from the first of these samples that is
 * present.
 */
using System.Text;

namespace FidoUniversal.jalroza.domain
{
    public class ResampledValue: ISampleDate
    {
        public LongSample minValue {get;set;}
		public LongSample avgValue {get;set;}
		public LongSample maxValue {get;set;}
		public LongSample sqmValue {get;set;}

        public ResampledValue(LongSample minValue, LongSample avgValue, LongSample maxValue)
        {
            this.minValue = minValue;
            this.avgValue = avgValue;
            this.maxValue = maxValue;
        }

        /// <summary>
        /// Prints the time and the min, avg and max values, with (null) for a missing one; sqmValue
        /// is not printed.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("[");
            buffer.Append(getDateTime() / 1000 + " sec");
            buffer.Append(", ");
            buffer.Append(minValue == null ? "(null)" : minValue.value.ToString());
            buffer.Append(" | ");
            buffer.Append(avgValue == null ? "(null)" : avgValue.value.ToString());
            buffer.Append(" | ");
            buffer.Append(maxValue == null ? "(null)" : maxValue.value.ToString());
            buffer.Append("]");

            return buffer.ToString();
        }

        /// <summary>
        /// Takes the time of the first non-null sample in the order min, avg, max, sqm, and 0 when
        /// all are null. With min null and avg at 60000 it returns 60000 even if max holds a
        /// different time.
        /// </summary>
        public override long getDateTime()
        {
            long dateTime = 0;
            bool done = false;

            if (!done)
            {
                if (minValue != null)
                {
                    dateTime = minValue.dateTime;
                    done = true;
                }
            }

            if (!done)
            {
                if (avgValue != null)
                {
                    dateTime = avgValue.dateTime;
                    done = true;
                }
            }

            if (!done)
            {
                if (maxValue != null)
                {
                    dateTime = maxValue.dateTime;
                    done = true;
                }
            }

            if (!done)
            {
                if (sqmValue != null)
                {
                    dateTime = sqmValue.dateTime;
                    done = true;
                }
            }

            return dateTime;
        }
    }
}
