/*
 * A single numeric value stamped with a time in milliseconds, the unit that its ToString turns
 * into seconds.
 */
using System.Text;

using TorneLor.util;

namespace FidoUniversal.jalroza.domain
{
    public class LongSample: ISampleDate
    {
        public double value { get; set; }
        public long dateTime { get; set; }

        public LongSample(double value, long dateTime)
        {
            this.value = value;
            this.dateTime = dateTime;
        }

        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("[");
            buffer.Append(dateTime / 1000 + " sec");
            buffer.Append(", ");
            // The value is cast to int before formatting, so 12.9 shows as 12.
            buffer.Append(NumericFormatter.formatIntegerN(new int?((int)value), 8));
            buffer.Append("]");
            return buffer.ToString();
        }

        public override long getDateTime()
        {
            return dateTime;
        }
    }
}
