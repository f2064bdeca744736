/*
 * Describes a firmware image as a tblFirmware row. The version, device class, class mask,
 * customization and board revision it applies to are required, and the domain is optional.
 */
using SQLite;
using System;

namespace FidoUniversal.domain
{

    [Table("tblFirmware")]
    public class Firmware
    {
        /// <summary>
        /// A DomainID of -1 stands for a firmware meant for every domain; no code in this class
        /// applies it.
        /// </summary>
        public const int ALL_DOMAINS = -1;

        [PrimaryKey]
        public int? FirmwareID { get; set; }

        [NotNull]
        public int? FirmwareVersion { get; set; }

        [NotNull]
        public int? DeviceClass { get; set; }

        [NotNull]
        public int? DeviceClassMask { get; set; }

        [NotNull]
        public int? DeviceCustomization { get; set; }

        [NotNull]
        public int? BoardRevision { get; set; }

        [MaxLength(100)]
        public string FirmwareDescription { get; set; }

        public DateTime? ReleaseDate { get; set; }

        [MaxLength(50)]
        public string FirmwareFile { get; set; }

        public int? DomainID { get; set; }

        /// <summary>
        /// Excluded from the table, so it only exists on the object.
        /// </summary>
        [Ignore]
        public DateTime? FilterStopDateTime { get; set; }
    }
}
