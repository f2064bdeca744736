/*
 * Holds a list of resampled points alongside the sampling interval, first sample time and
 * per-point sample counts.
 */
using System.Collections.Generic;

namespace FidoUniversal.jalroza.domain
{
    class ResampledValueSeries
    {
        public List<ResampledValue> listResampledValues {get;set;}
        public long sampleEveryMillisec { get; set; }
        public long firstSampleDateTime { get; set; }
        public int sampleForPoint { get; set; }
        public int lastSampleForPoint { get; set; }
    }
}
