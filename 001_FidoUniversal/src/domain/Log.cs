/*
 * Maps one log entry to tblLog with a required timestamp, a level and text of up to 255
 * characters. FilterStopDateTime is ignored by SQLite and only exists on the object.
 */
using System;
using SQLite;

namespace FidoUniversal.domain
{

    [Table("tblLog")]
    public class Log
    {
        [PrimaryKey, AutoIncrement]
        public int? LogID { get; set; }
        
        [NotNull]
        public DateTime? DateTime { get; set; }
        
        [Ignore]
        public DateTime? FilterStopDateTime { get; set; }
        
        [NotNull]
        public int? LogLevel { get; set; }
        
        public int? ThreadID { get; set; }
        
        public int? LogCode { get; set; }

        [NotNull, MaxLength(255)]
        public string LogData { get; set; }
    }
}
