/*
 * Maps one user row of the tblUser SQLite table, with text columns capped at 50 characters. The
 * rights and tree permission lists are marked Ignore, so they are never stored in or read from
 * that table and stay null until other code assigns them.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace FidoUniversal.domain
{
    [Table("tblUser")]
    public class FidoUser 
    {
        [PrimaryKey, AutoIncrement]
        public Int32? UserID { get; set; }
        [MaxLength(50)]
        public String Username { get; set; }
        [MaxLength(50)]
        public String Password { get; set; }
        public Int32? UseEncryption { get; set; }
        [MaxLength(50)]
        public String Name { get; set; }
        [MaxLength(50)]
        public String Category { get; set; }
        [MaxLength(50)]
        public String Phone { get; set; }
        public Int32? OperatorID { get; set; }

        [Ignore]
        public List<UserRight> ListRights { get; set; }
        [Ignore]
        public List<TreePermission> ListPermissions { get; set; }
    }
}
