/*
 * Wraps a user's permission list together with a count and an element mask that the IEncoder
 * attributes link to it. SizeOf and Loop tie permissionCount to the list, and MaskOf
 * "listPermissions[]" together with Mask ties permissionMask to its elements.
 */
using System.Collections.Generic;
using GalviNia.encode.annotation;

namespace GalviNia.message.txt
{
    /// <summary>
    /// Example:
    /// 3 5 1 1  1 1 1 1 0  1 0 1 1 0
    /// 
    /// 3: Permissions: 3 Nodes--> Permission 5
    ///     
    /// 5 1 1  P1: 5 Zone --> Permission 1
    /// 5 1 1  P2: 5 Zone --> Permission 1  
    /// 
    /// 1 1 1 1      P3: 1 Power Supply --> Permission 1
    /// 1 1 1 1      P4: 1 Power Supply --> Permission 1
    /// </summary>
    public class TxtUserPermissionContainer
    {
        /// <summary>
        /// The setters do not keep this count in step with the list; assigning ListPermissions
        /// leaves it unchanged.
        /// </summary>
        [IEncoder(Order = 1, SizeOf = "listPermissions")]
        private int? permissionCount;

        [IEncoder(Order = 2, MaskOf = "listPermissions[]")]
        private int? permissionMask;

        [IEncoder(Order = 3)]
        [ICollectionEncoder(Value = typeof(TxtUserPermission), Mask = "permissionMask", Loop = "permissionCount")]
        private List<TxtUserPermission> listPermissions;

        virtual public int? PermissionCount
        {
            get { return this.permissionCount; }
            set { this.permissionCount = value; }
        }

        virtual public int? PermissionMask
        {
            get { return this.permissionMask; }
            set { this.permissionMask = value; }
        }
        
        virtual public List<TxtUserPermission> ListPermissions
        {
            get { return this.listPermissions; }
            set { this.listPermissions = value; }
        }

        /// <summary>
        /// Returns TRUE when listPermissions is set otherwise FALSE.
        /// </summary>
        virtual public bool hasPermissions()
        {
            // An empty list gives false, the same as no list at all.
            return listPermissions != null && listPermissions.Count > 0;
        }
    }
}
