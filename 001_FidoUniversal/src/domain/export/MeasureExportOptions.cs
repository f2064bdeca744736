/*
 * Holds measure export choices. A new instance uses control ID 1 with DAx export on and short
 * measures off, while the text, Cisac and five-sampler options start false.
 */
using System;

namespace FidoUniversal.domain.export
{
    public class MeasureExportOptions
    {
        public bool ExportTxt { get; set; }
        public bool ExportCisac { get; set; }
        public bool ExportDAx { get; set; }
        public Int32 MeasureControlID { get; set; }
        public bool UseShortMeasures { get; set; }
        public bool FiveSamplers { get; set; }

        public MeasureExportOptions()
        {
            MeasureControlID = 1;
            ExportDAx = true;
            UseShortMeasures = false;
        }
    }
}
