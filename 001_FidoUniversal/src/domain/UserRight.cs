/*
 * Maps one tblUserRight row giving a user a right type and a right class, all required; ALLOW and
 * DENY name the values 0 and 1.
 */
using SQLite;
using System;

namespace FidoUniversal.domain
{
    [Table("tblUserRight")]
    public class UserRight
    {
        public const int ALLOW = 0;
        public const int DENY = 1;

        [AutoIncrement, PrimaryKey]
        public Int32? UserRightID { get; set; }
        [NotNull]
        public Int32? UserID { get; set; }
        [NotNull]
        public Int32? RightTypeID { get; set; }
        [NotNull]
        public Int32? RightClassID { get; set; }

    }
}
