/*
 * Carries one user record: ID, credentials, full name, operator, a rights bitmask, a checksum and
 * an optional permission block introduced by permissionMask. The permission block is a
 * TxtUserPermissionContainer that pushPermissions creates on demand. listPermissions and
 * hasPermissions both go through that container rather than through a list held here. OperationID
 * is fixed to USER and ActivityID is always null.
 */
using System;
using System.Collections.Generic;
using TorneLor.utility;
using GalviNia.encode.annotation;

namespace GalviNia.message.txt
{
    /// <summary>
    /// User Management. Used to change: Username or Password or both.
    /// 
    /// Server-->Device
    /// ReadOnly: RightsMask
    /// Update: Username, Password
    /// 
    /// Device-->Server
    /// Merge
    /// </summary>
    public class TxtUser : TxtMessage
    {
        /// <summary>
        /// Rights bits built with BitMask.getIntBit from positions 1 and 2; as static readonly
        /// rather than const, they are computed when the class initializes.
        /// </summary>
        public static readonly int RIGHT_ZERO_MEASURE_SELECT = BitMask.getIntBit(1);
        public static readonly int RIGHT_WEBPROCAT_MEASURE_TP_FREE = BitMask.getIntBit(2);

        [IEncoder(Order = 1)]
        private int? userID;
        
        [IEncoder(Order = 2)]
        private string username;
        
        [IEncoder(Order = 3)]
        private string password;
        
        [IEncoder(Order = 4)]
        private string fullname;
        
        [IEncoder(Order = 5)]
        private int? operatorID;
        
        [IEncoder(Order = 6)]
        private string @operator;
        
        [IEncoder(Order = 7)]
        private int? rightsMask;

        [IEncoder(Order = 8)]
        private string checksum;

        /// <summary>
        /// MaskOf names this as the mask of permissions, and the IClassEncoder Mask on permissions
        /// refers back to it; pushPermissions does not update it.
        /// </summary>
        [IEncoder(Order = 9, MaskOf="permissions")]
        private int? permissionMask;

        [IEncoder(Order = 10)]
        [IClassEncoder(Mask = "permissionMask")]
        private TxtUserPermissionContainer permissions;

        public override int? ActivityID
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public override int? OperationID
        {
            get { return USER; }
        }

        virtual public int? UserID
        {
            get { return this.userID; }
            set { userID = value; }
        }

        virtual public string Username
        {
            get { return this.username; }
            set { username = value; }
        }

        virtual public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }

        virtual public string Fullname
        {
            get { return this.fullname; }
            set { this.fullname = value; }
        }

        virtual public int? OperatorID
        {
            get { return this.operatorID; }
            set { this.operatorID = value; }
        }

        virtual public string Operator
        {
            get { return this.@operator; }
            set { this.@operator = value; }
        }

        virtual public int? RightsMask
        {
            get { return this.rightsMask; }
            set { this.rightsMask = value; }
        }

        virtual public string Checksum
        {
            get { return this.checksum; }
            set { this.checksum = value; }
        }

        virtual public int? PermissionMask
        {
            get { return permissionMask; }
            set { this.permissionMask = value; }
        }

        virtual public TxtUserPermissionContainer Permissions
        {
            get { return this.permissions; }
            set { this.permissions = value; }
        }

        /// <summary>
        /// A checksum of only whitespace counts as absent, since it is trimmed before the length
        /// test.
        /// </summary>
        virtual public bool hasChecksum()
        {
            return checksum != null && checksum.Trim().Length > 0;
        }

        /// <summary>
        /// False when the container is missing or when its list is null or empty.
        /// </summary>
        virtual public bool hasPermissions()
        {
            return permissions != null && permissions.hasPermissions();
        }

        /// <summary>
        /// Null or empty input returns early and keeps any existing permissions. Otherwise the
        /// container is created if needed and its list is replaced by this reference, not merged
        /// with it. PermissionCount and both masks keep their previous values.
        /// </summary>
        virtual public void pushPermissions(List<TxtUserPermission> listPermissions)
        {
            if (listPermissions == null || listPermissions.Count == 0)
            {
                return;
            }

            if (this.permissions == null)
            {
                permissions = new TxtUserPermissionContainer();
            }

            this.permissions.ListPermissions = listPermissions;
        }

        /// <summary>
        /// Returns all permissions (if any) or null.
        /// </summary>
        virtual public List<TxtUserPermission> listPermissions()
        {
            // Returns the container's own list object, so changes made by the caller show up in
            // this message.
            List<TxtUserPermission> retValue = null;
            if (permissions != null)
            {
                retValue = permissions.ListPermissions;
            }
            return retValue;
        }
    }
}
