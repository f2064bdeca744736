/*
 * Maps a row of tblDomain; DomainID is the primary key without AutoIncrement, so its value must be
 * set before inserting.
 */
using SQLite;
using System;

namespace FidoUniversal.domain
{
    [Table("tblDomain")]
    public class Domain
    {
        [PrimaryKey]
        public int? DomainID { get; set; }

        [NotNull]
        [MaxLength(50)]
        public String DomainName { get; set; }

        [MaxLength(50)]
        public String DisplayName { get; set; }

        [MaxLength(50)]
        public String SerialNumber { get; set; }
    }
}
