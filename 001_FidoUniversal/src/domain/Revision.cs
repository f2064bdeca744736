/*
 * SQLite row recording a named resource and when it was last modified, keyed by an auto-increment
 * ID.
 */
using SQLite;
using System;

namespace FidoUniversal.domain
{
    [Table("tblRevision")]
    public class Revision
    {
        [AutoIncrement, PrimaryKey]
        public int? RevisionID { get; set; }
        [NotNull, MaxLength(20)]
        public String ResourceName { get; set; }
        [NotNull]
        public DateTime LastModifiedDatetime { get; set; }

    }
}
