/*
 * Maps one tblTreePermission row linking a user to a typed item with an optional right type. User,
 * item and item type are required, while the parent, root and child IDs may be null.
 */
using SQLite;
using System;

namespace FidoUniversal.domain
{
    [Table("tblTreePermission")]
    public class TreePermission 
    {
        [PrimaryKey, AutoIncrement]
        public Int32? PermissionID { get; set; }
        public Int32? ParentID { get; set; }
        public Int32? RootID { get; set; }
        public Int32? ChildID { get; set; }
        [NotNull]
        public Int32? UserID { get; set; }
        [NotNull]
        public Int32? ItemID { get; set; }
        [MaxLength(50)]
        public String Name { get; set; }
        [NotNull]
        public Int32? ItemTypeID { get; set; }
        public Int32? RightTypeID { get; set; }
    }
}
