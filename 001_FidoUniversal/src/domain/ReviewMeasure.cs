using TorneLor.utility;
using GalviNia.message.bin;
using GalviNia.utility;
using FidoUniversal.domain.pressure;
using FidoUniversal.jalroza.domain;
using SQLite;
using System.Linq;


namespace FidoUniversal.domain
{
    /// <summary>
    /// One measurement taken during a review session.
    /// </summary>
    [Table("tblReviewMeasure")]
    public class ReviewMeasure
    {
        [PrimaryKey, AutoIncrement]
        public int? ReviewMeasureID { get; set; }
        [NotNull]
        public int? ReviewActionID { get; set; }
        /// <summary>
        /// Key made of pin 1x8 (1) or connected expander 8x8 (8) or ambient sensor 1x8 (1)
        /// </summary>
        public int? SamplerID { get; set; }
        /// <summary>
        /// Mesure units (b,kPa,mbar,...)
        /// </summary>
        public int? MeasureUnit { get; set; }
        /// <summary>
        /// Mesures values
        /// </summary>
        public double? MeasureValue { get; set; }
        public double? MeasureCompare { get; set; }
        /// <summary>
        /// Confirmation mode
        /// </summary>
        public int? Confirmation { get; set; }
        public double? VerifyReference { get; set; }
        public double? AccuracyReference { get; set; }
        public int? AccuracyScale { get; set; }
        public double? AccuracyTolerance { get; set; }
        public double? MeasureMaxValue { get; set; }
        public double? MeasureMaxCompare { get; set; }
        public double? MeasureMinValue { get; set; }
        public double? MeasureMinCompare { get; set; }
        public double? MeasureSqmValue { get; set; }
        public double? MeasureSqmCompare { get; set; }
        public double? MeasureAvgValue { get; set; }
        public double? MeasureAvgCompare { get; set; }
        public int? MeasureTime { get; set; }
        public int? MeasureCounter { get; set; }
        public int? SamplerInfo { get; set; }
        [MaxLength(50)]
        public string OrderCode { get; set; }
        [MaxLength(50)]
        public string ToolCode { get; set; }
        /// <summary>
        /// Information from Domain
        /// </summary>
        public int? TypeID { get; set; }
        /// <summary>
        /// Similar to IPressureProcessor : 0..255 for pressure sensor and transmitter / 256..512 for temperature source
        /// </summary>
        public int? MeasureNumber { get; set; }
        public int? MeasureCauseMask { get; set; }
        /// <summary>
        /// Couple PH/Redox samplers
        /// </summary>
        public int? MeasureElectrode { get; set; }
        /// <summary>
        /// Information from Domain
        /// </summary>
        public double? LowLowLevel { get; set; }
        public double? LowLevel { get; set; }
        public double? HighLevel { get; set; }
        public double? HighHighLevel { get; set; }

        /// <summary>
        /// Always returns true, whatever fields are filled.
        /// </summary>
        public bool HasSomeValues()
        {
            return true;
        }
    }

    /// <summary>
    /// Display values for one sampler; not a table, so nothing here is stored.
    /// </summary>
    public class SamplerMonitor
    {
        public int samplerID;
        public int? measureUnit;
        public string measureUnitText;
        public double? measureMin; // Min value on the measure, to display during the last measure method 
        public double? measureAvg; // Average value on the measure, to display during the last measure method 
        public double? measureMax; // Max value on the measure, to display during the last measure method 
        public double? compareMin;
        public double? compareAvg;
        public double? compareMax;
        public int? measureValidID;
        public int? measureUnitType;
        public int? measureUnitDisplayType;

        public SamplerMonitor()
        {
            // Starts at 2, so a new monitor never begins with a null valid ID.
            measureValidID = 2;
        }
    }
}
