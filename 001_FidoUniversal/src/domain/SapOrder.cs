/*
 * Maps one order row of tblSapOrder. The ID key is not auto-incremented, so callers supply it, and
 * FilterStopDateTime is marked Ignore, so it exists only in memory.
 */
using SQLite;
using System;

namespace FidoUniversal.domain
{
    [Table("tblSapOrder")]
    public class SapOrder
    {
        [PrimaryKey]
        public Int32? SapOrderID { get; set; }
        [NotNull, MaxLength(50)]
        public string OrderCode { get; set; }
        [NotNull]
        public Int32? PointID { get; set; }
        public DateTime? OrderDate { get; set; }
        public Int32? OrderScopeID { get; set; }
        public Int32? OrderState { get; set; }
        public Int32? StatusID { get; set; }
        public Int32? ClassID { get; set; }

        [Ignore]
        public DateTime? FilterStopDateTime { get; set; }

    }
}
