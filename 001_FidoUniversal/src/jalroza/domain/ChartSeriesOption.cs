/*
 * Per-series settings: start time, the series ID that ChartOption keys its map by, and curve
 * options for min, avg and max.
 */
using System;

namespace FidoUniversal.jalroza.domain
{
    public class ChartSeriesOption
    {
        public DateTime startDateTime { get; set; }
        public int? seriesID { get; set; }
        public ChartCurveOption curveOptionMin { get; set; }
        public ChartCurveOption curveOptionAvg { get; set; }
        public ChartCurveOption curveOptionMax { get; set; }
    }
}
