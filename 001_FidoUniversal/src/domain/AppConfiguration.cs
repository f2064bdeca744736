/*
 * Maps one row of tblAppConfiguration: a key and value of up to 50 characters each, tied to an
 * application and optionally to a domain, with an auto-incremented ID.
 */
using System;
using SQLite;

namespace FidoUniversal.domain
{
    [Table("tblAppConfiguration")]
    public class AppConfiguration
    {
        [AutoIncrement, PrimaryKey]
        public int? ConfigurationID { get; set; }

        public int? DomainID { get; set; }

        [MaxLength(50), NotNull]
        public String ConfigurationKey { get; set; }

        [NotNull, MaxLength(50)]
        public String ConfigurationValue { get; set; }

        public int? ConfigurationType { get; set; }

        public DateTime LastModifiedDatetime { get; set; }

        [NotNull]
        public int ApplicationID { get; set; }

        /// <summary>
        /// Ignore keeps this flag out of the table, so it exists only on the object and starts
        /// false from the constructor.
        /// </summary>
        [Ignore]
        public bool Changed { get; set; }

        public AppConfiguration()
        {
            Changed = false;
        }
    }
}
