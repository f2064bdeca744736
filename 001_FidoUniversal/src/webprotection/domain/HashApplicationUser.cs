/*
 * Makes an application user answer tree-permission checks from one root HashSecurityPermission,
 * created on first use with no owner, so its top-level entries carry no parent. Checks and
 * filtering first ask hasTreePermission(): when it returns false, every non-null item is allowed
 * and lists stay untouched; otherwise the calls go to the root table. The set and get methods
 * write and read that same root, so collections must be loaded through them before any check can
 * allow an item.
 */
using System;
using System.Collections.Generic;
using GalviNia.utility;

namespace FidoUniversal.webprotection.domain
{
	public abstract class HashApplicationUser : ApplicationUser
	{
		protected internal HashSecurityPermission hashSecurityPermission;

		public HashApplicationUser (SecurityUser user) : base(user)
		{
		}

		public override bool allowSecurityTreeItem (ISecurityTreeItem item)
		{
			// A null item is denied even when no tree permissions apply.
			bool result = false;
			if (item != null) {
				if (!hasTreePermission ()) {
					result = true; /* Ok the full permissions */
				} else {

					result = HashSecurityPermission.allowSecurityTreeItem (item);
				}
			}
			return result;
		}

		public override void removeSecurityTreeItemDenied<T1>(IList<T1> list)
		{
			if (!hasTreePermission()) {
				return;		/* Ok the full permissions */
			}

			if (list == null || list.Count == 0) {
				return;
			}

			HashSecurityPermission.removeSecurityTreeItemDenied<T1> (list);
		}

		public virtual void setSecurityTreeItemCollection(int parentTypeID, Int32? parentID, int itemTypeID, ICollection<Int32?> list)
		{
			HashSecurityPermission.setSecurityTreeItemCollection (parentTypeID, parentID, itemTypeID, list);
		}

		public virtual void setSecurityTreeItemCollection(int itemTypeID, ICollection<Int32?> list)
		{
			HashSecurityPermission.setSecurityTreeItemCollection (itemTypeID, list);
		}

		public virtual ICollection<Int32?> getSecurityTreeItemCollection(int itemTypeID)
		{
			return HashSecurityPermission.getSecurityTreeItemCollection (itemTypeID);
		}

		private HashSecurityPermission HashSecurityPermission
		{
			get
			{
				if (hashSecurityPermission == null) {
					hashSecurityPermission = new HashSecurityPermission(null);
				}
				return hashSecurityPermission;
			}
		}
	}
}
