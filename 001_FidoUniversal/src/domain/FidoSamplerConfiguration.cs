/*
 * Maps one sampler's settings to tblFidoSamplerConfiguration, linked to its device configuration
 * by ReviewDeviceConfigurationID. SamplerID is required and is the key FidoDeviceConfiguration
 * uses when mapping these entries.
 */
using TorneLor.utility;
using SQLite;

namespace FidoUniversal.domain
{
    [Table("tblFidoSamplerConfiguration")]
    public class FidoSamplerConfiguration
    {
        [PrimaryKey, AutoIncrement]
        public int? ReviewSamplerConfigurationID { get; set; }

        [NotNull]
        public int? ReviewDeviceConfigurationID { get; set; }

        [NotNull]
        public int? SamplerID { get; set; }

        public int? Enabled { get; set; }

        public int? OnOffContinuos { get; set; }

        public int? IntensiveSampler { get; set; }

        public int? MeasureUnit { get; set; }

        public double? ScalingFactor { get; set; }
    }
}
