/*
 * Represents one node of the permission tree: an item identified by type and ID, optionally linked
 * to a parent entry, which can hold its own nested HashSecurityPermission listing the child items
 * allowed beneath it. It implements ISecurityTreeItem so entries can be checked like any other
 * tree item, and it sorts by item ID.
 */
using System;

namespace FidoUniversal.webprotection.domain
{
	public class HashEntry : ISecurityTreeItem, IComparable<HashEntry>
	{
		protected internal Int32? itemID;
		protected internal int itemTypeID;
		protected internal Int32? parentID;
		protected internal HashEntry parent;
		protected internal HashSecurityPermission hashSecurityPermission;

		public HashEntry ()
		{
		}

		public virtual bool hasEntry()
		{
			// Reads the field rather than the property, so asking does not create an empty child
			// table; false means no child restrictions are recorded for this entry.
			return (hashSecurityPermission != null) && !hashSecurityPermission.Empty;
		}

		public virtual Int32? SecurityTreeItemKey
		{
			get
			{
				return itemID;
			}
		}

		public virtual int SecurityTreeItemTypeID
		{
			get
			{
				return itemTypeID;
			}
		}

		public virtual Int32? SecurityTreeParentKey
		{
			get
			{
				return parentID;
			}
		}

		public virtual int SecurityTreeParentTypeID
		{
			get
			{
				// Stays -1 when no parent object is linked, even if ParentID is set.
				int result = -1;
				if (parent != null) {
					result = parent.ItemTypeID;
				}
				return result;
			}
		}

		public virtual Int32? ItemID {
			get {
				return itemID;
			}
			set {
				this.itemID = value;
			}
		}

		public virtual int ItemTypeID {
			get {
				return itemTypeID;
			}
			set {
				this.itemTypeID = value;
			}
		}

		public virtual Int32? ParentID {
			get {
				return parentID;
			}
			set {
				this.parentID = value;
			}
		}

		public virtual HashEntry Parent {
			get {
				return parent;
			}
			set {
				this.parent = value;
			}
		}

		/// <summary>
		/// Orders by item ID only; a null ID on this side gives -1 before the other side is
		/// examined, and a null ID on the other side gives 1, e.g. 5 against 7 gives a negative
		/// value.
		/// </summary>
		public virtual int CompareTo(HashEntry o) {
			int result = 0;
			
			if (itemID == null) {
				result = -1;
			} else if (o.ItemID == null) {
				result = 1;
			} else {
				int thisVal = (int) itemID;
				result = thisVal.CompareTo (o.ItemID);
			}
			return result;
		}

		public virtual bool hasSecurityTreeParent()
		{
			// Only a positive ParentID counts, so 0 or a negative ID marks a root; the Parent link
			// is not consulted.
			return parentID != null && (int)parentID > 0;
		}

		/// <summary>
		/// Created on first access with this entry as owner, so entries added to it get this entry
		/// as Parent and its ItemID as ParentID.
		/// </summary>
		public virtual HashSecurityPermission HashSecurityPermission {
			get {
				if (this.hashSecurityPermission == null) {
					this.hashSecurityPermission = new HashSecurityPermission(this);
				}
				return hashSecurityPermission;
			}
		}
	}
}
