/*
 * Stores a user's permissions as UserRight entries keyed by right class ID. Boolean rights use
 * type 0 for allowed and 1 for denied, while integer rights store any value as the type. Writes go
 * through CurrentUser, which falls back to a lazily created inner user while none is assigned;
 * assigning User later moves that inner user's right list onto it. Reads use the assigned user
 * directly, so one must be set first. Security tree checks are left to subclasses, and the
 * overloads only wrap IDs in an InnerSecurityItem.
 */
using FidoUniversal.domain;
using System.Collections.Generic;

namespace FidoUniversal.webprotection.domain
{
    public abstract class ApplicationUser
	{
		protected internal SecurityUser user;
		private SecurityUser innerUser;

		public ApplicationUser (SecurityUser user)
		{
			this.user = user;
		}


        /// <summary>
        /// Rights recorded before a user existed are carried over here; a null value is stored
        /// without carrying anything over.
        /// </summary>
        public virtual SecurityUser User { 
			get{ 
				return this.user;
			}
			set{
				this.user = value;
				if ((this.innerUser != null) && (this.user != null)) {
					System.Collections.Generic.IList<UserRight> rightList = this.innerUser.ListUserRight;
					this.user.ListUserRight = rightList;
				}
			}
		}

		/// <summary>
		/// Goes through CurrentUser, so with no user assigned the ID lands on the inner user; the
		/// User setter carries over rights only, not this ID.
		/// </summary>
		public virtual int?  UserID {
			get
			{
				return this.CurrentUser.UserID;
			}
			set
			{
				this.CurrentUser.UserID = value;
			}
		}

		protected internal virtual void  setIntegerRightClass (int? rightClassID, int? rightTypeID)
		{
			// A null type means there is nothing to record, so no entry is added rather than one
			// with an empty type.
			if (rightTypeID == null) {
				return;
			}
			UserRight rightClass = new UserRight ();
			rightClass.RightClassID = rightClassID;
			rightClass.RightTypeID = rightTypeID.Value;
			this.CurrentUser.addUserRight (rightClass);
		}

		protected internal virtual int? getIntegerRightClass (int? rightClassID)
		{
			UserRight userRight = this.user.getUserRight (rightClassID);
			int? result = null;
			if (userRight != null) {
				result = userRight.RightTypeID;
			}
			return result;
		}

		protected internal virtual bool allowRightClass (int? rightClassID)
		{
			UserRight userRight = this.user.getUserRight (rightClassID);
			bool result = false;
			if (userRight != null) {
				int? val = userRight.RightTypeID;
				// val == 0 already implies that val has a value, so the result is true exactly for
				// type 0; type 1 or a missing entry gives false.
				result = (val == 0) ? val != null : false;
			}
			return result;
		}



        private SecurityUser CurrentUser { 
			get{ 
				SecurityUser result = null;
				if (this.user != null) {
					result = this.user;
				} else {
					if (this.innerUser == null) {
						this.innerUser = new SecurityUser ();
					}
					result = this.innerUser;
				}
				return result;
			}
		}

		protected internal virtual void  setRightClass (int? rightClassID, bool allowClass)
		{
			UserRight rightClass = new UserRight ();
			rightClass.RightClassID = rightClassID;
			// 0 means allow and 1 means deny, the encoding that allowRightClass reads back.
			rightClass.RightTypeID = allowClass ? 0 : 1;
			this.CurrentUser.addUserRight (rightClass);
		}

		protected internal virtual bool denyRightClass (int? rightClassID)
		{
			// Also true when the class has no entry at all, because allowRightClass returns false
			// then.
			return !this.allowRightClass (rightClassID);
		}

		public virtual bool allowSecurityTreeItem (int? itemID, int itemTypeID)
		{
			// A null parent with type -1 yields an item with no parent.
			return this.allowSecurityTreeItem (null, - 1, itemID, itemTypeID);
		}

		public virtual bool allowSecurityTreeItem (int? parentID, int parentTypeID, int? itemID, int itemTypeID)
		{
			InnerSecurityItem item = new InnerSecurityItem (this, parentID, parentTypeID, itemID, itemTypeID);
			return this.allowSecurityTreeItem (item);
		}

		protected internal virtual bool hasTreePermission ()
		{
			return (this.user.ListTreePermission != null) && (this.user.ListTreePermission.Count > 0);
		}

		public abstract bool allowSecurityTreeItem (ISecurityTreeItem item);

		public abstract void  removeSecurityTreeItemDenied<T1> (IList<T1> list) where T1 : ISecurityTreeItem;

		private class InnerSecurityItem:ISecurityTreeItem
		{
			private readonly ApplicationUser outerInstance;

            public InnerSecurityItem (ApplicationUser outerInstance, int? parentID, int parentTypeID, int? itemID, int itemTypeID)
			{
				this.outerInstance = outerInstance;
				this.itemID = itemID;
				this.itemTypeID = itemTypeID;
				this.parentID = parentID;
				this.parentTypeID = parentTypeID;
			}



            protected internal int? itemID;
			protected internal int itemTypeID;
			protected internal int? parentID;
			protected internal int parentTypeID;

            public virtual int? SecurityTreeItemKey {
				get{ 
					return this.itemID;
				}
			}

			public virtual int SecurityTreeItemTypeID {
				get{ 
					return this.itemTypeID;
				}
			}

			public virtual bool hasSecurityTreeParent ()
			{
				// Only a positive ID counts as a parent; null or 0 means none.
				return (this.parentID != null) && (this.parentID > 0);
			}

			public virtual int? SecurityTreeParentKey{
				get{ 
					return this.parentID;
				}
			}

			public virtual int SecurityTreeParentTypeID{
				get{ 
					return this.parentTypeID;
				}
			}
		}
	}
}
