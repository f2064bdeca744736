/*
 * Stores range limits for one installation and measure unit, pairing an authority range and a
 * device range as optional upper and lower bounds. InstallationID and MeasureUnit are required.
 */
using SQLite;

namespace FidoUniversal.domain
{
    [Table("tblInstallationRange")]
    public class InstallationRange
    {
        [PrimaryKey, AutoIncrement]
        public int? InstallationRangeID { get; set; }

        [NotNull]
        public int? InstallationID { get; set; }

        [NotNull]
        public int? MeasureUnit { get; set; }

        public double? AuthorityUpRange { get; set; }

        public double? AuthorityDownRange { get; set; }

        public double? DeviceUpRange { get; set; }

        public double? DeviceDownRange { get; set; }
    }
}
