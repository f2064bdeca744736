/*
 * Holds one permission entry as five nullable integers (item, item type, right type, child and
 * parent) tagged with IEncoder Order 1 to 5; TxtUserPermissionContainer keeps a list of these.
 */
using GalviNia.encode.annotation;
using GalviNia.utility;

namespace GalviNia.message.txt
{
    public class TxtUserPermission
    {
        /// <summary>
        /// The Order values follow the declaration order of the fields, not the order of the
        /// properties below.
        /// </summary>
        [IEncoder(Order = 1)]
        private int? itemID;
        [IEncoder(Order = 2)]
        private int? itemTypeID;
        [IEncoder(Order = 3)]
        private int? rightTypeID;
        [IEncoder(Order = 4)]
        private int? childID;
        [IEncoder(Order = 5)]
        private int? parentID;

        virtual public int? ChildID
        {
            get { return this.childID; }
            set { this.childID = value; }
        }

        virtual public int? ItemID
        {
            get { return this.itemID; }
            set { this.itemID = value; }
        }

        virtual public int? ItemTypeID
        {
            get { return this.itemTypeID; }
            set { this.itemTypeID = value; }
        }

        virtual public int? ParentID
        {
            get { return this.parentID; }
            set { this.parentID = value; }
        }

        virtual public int? RightTypeID
        {
            get { return this.rightTypeID; }
            set { this.rightTypeID = value; }
        }

        /// <summary>
        /// Passes this instance to ClassUtility.blow; everything it does comes from that helper.
        /// </summary>
        virtual public void blow()
        {
            ClassUtility.blow(this);
        }
    }
}
