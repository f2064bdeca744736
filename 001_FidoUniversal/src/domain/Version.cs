/*
 * Maps tblVersion rows: a caller-supplied VersionID key and its upgrade date.
 */
using SQLite;
using System;

namespace FidoUniversal.domain
{
    [Table("tblVersion")]
    public class Version
    {
        [PrimaryKey]
        public Int32? VersionID { get; set; }
        public DateTime UpgradeDate { get; set; }


    }
}
