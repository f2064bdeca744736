/*
 * Stores allowed tree items in a two-level map, item type then item ID to HashEntry, where each
 * entry may carry its own table of allowed children, forming a tree. The set methods fill a level
 * or a parent's child level; allowSecurityTreeItem answers for one item and
 * removeSecurityTreeItemDenied filters a list in place by the same rules. An item with a parent is
 * judged in its parent's child table: an unknown parent denies it, a parent with no child table
 * allows it, otherwise its own ID must be present.
 */
using System;
using System.Collections.Generic;
using GalviNia.utility;

namespace FidoUniversal.webprotection.domain
{
	public class HashSecurityPermission
	{
		protected internal HashEntry owner;
		/// <summary>
		/// Keyed by item type, then by item ID; a missing key is detected by comparing the lookup
		/// result with null throughout.
		/// </summary>
		protected internal HashMap<Int32?, HashMap<Int32?, HashEntry>> listEntry;

		public HashSecurityPermission (HashEntry owner) 
		{
			this.listEntry = new HashMap<Int32?, HashMap<Int32?, HashEntry>> ();
			this.owner = owner;
		}

		public virtual bool Empty
		{
			get
			{
				// True only when no type has been registered; registering a type with an empty ID
				// list already makes this false.
				return (this.listEntry == null) || (this.listEntry.Count == 0);
			}
		}

		public virtual HashEntry getHashEntry(int itemTypeID, Int32? itemID)
		{
			IDictionary<Int32?, HashEntry> entryMap = getListHashEntry (itemTypeID);
			return entryMap != null ? entryMap [itemID] : null;
		}

		public virtual bool allowSecurityTreeItem(ISecurityTreeItem item)
		{
			bool result = false;

			if (item == null) {
				result = false;
			} else {
				HashSecurityPermission hashPermission = this;
				
				// Example: after setSecurityTreeItemCollection(2, 10, 3, [5, 6]), an item of type
				// 3 with ID 5 under parent type 2, ID 10, is allowed, ID 7 is denied, and any item
				// under parent ID 11 is denied because that parent has no entry.
				if (item.hasSecurityTreeParent()) {
					Int32? key = item.SecurityTreeParentKey;
					int parentTypeID = item.SecurityTreeParentTypeID;

					HashEntry entryParent = this.getHashEntry(parentTypeID, key);
					if (entryParent == null) {
						return false;
					}
					
					if (!entryParent.hasEntry()) {
						return true;		/* No entry means all child allowed */
					}
					
					// From here the check runs against the parent's child table instead of this
					// level.
					hashPermission = entryParent.HashSecurityPermission;
				}

				Int32? itemID = item.SecurityTreeItemKey;
				int itemTypeID = item.SecurityTreeItemTypeID;

				result = hashPermission.hasHashEntry(itemTypeID, itemID);
			}
			return result;
		}

		public virtual bool hasHashEntry(int itemTypeID, Int32? itemID)
		{
			// Rejects when nothing is registered at all; a type registered with an empty map also
			// rejects every ID of that type.
			if ((listEntry == null) || (listEntry.Count == 0)) {
				return false;
			}
			
			/* Else */
			IDictionary<Int32?, HashEntry> entryMap = listEntry[itemTypeID];
			return (entryMap != null) && entryMap.ContainsKey (itemID);
		}

		public virtual void removeSecurityTreeItemDenied<T1>(IList<T1> list) where T1 : ISecurityTreeItem
		{
			if (list == null || list.Count == 0) {
				return;
			}
			
			// The cached keys start at Int32.MinValue so the first item normally triggers a
			// lookup; the parent lookup and the type map are fetched again only when the parent or
			// item type differs from the previous item, so lists grouped by parent and type need
			// fewer lookups.
			int itemTypeID = System.Int32.MinValue;
			int parentTypeID = System.Int32.MinValue;
			Int32? parentID = null;
			HashEntry parentEntry = null;
			HashSecurityPermission parentHashPermission = null;
			IDictionary<Int32?, HashEntry> entryMap = null;			
			
			/* I remove entry from the ListStyle which need to be remove */
			for (int index=list.Count-1; index >=0; index--) {
				// Walking backwards lets RemoveAt drop the current item without shifting the ones
				// still to be visited.
				ISecurityTreeItem item = list[index];
				if (item.hasSecurityTreeParent()) {
					if (parentTypeID != item.SecurityTreeParentTypeID || parentID != item.SecurityTreeParentKey) {
						parentTypeID = item.SecurityTreeParentTypeID;
						parentID = item.SecurityTreeParentKey;
	
						parentEntry = this.getHashEntry(parentTypeID, parentID);		
						// Clearing the cached type forces the type map to be fetched again from
						// the new parent's table.
						itemTypeID = System.Int32.MinValue;	/* Reset them */
					}
					
					if (parentEntry == null) {
						list.RemoveAt(index);
						continue;
					}
					
					/* Else */
					if (!parentEntry.hasEntry()) {
						continue;		/* No entry means all allowed */
					}
					
					/* Else */
					parentHashPermission = parentEntry.HashSecurityPermission;
				} else {
					// Items without a parent are matched against this level.
					parentHashPermission = this;	/* And the same as */
				}
				
				if (itemTypeID != item.SecurityTreeItemTypeID) {
					itemTypeID = item.SecurityTreeItemTypeID;	/*	Possible Reset */
					entryMap = parentHashPermission.getListHashEntry (itemTypeID);
				}
				
				Int32? itemID = item.SecurityTreeItemKey;
				// An item is dropped when its ID is null or when its type or ID is missing from
				// the chosen table; items skipped by the earlier continue are kept without this
				// check.
				if (itemID == null || entryMap == null || !entryMap.ContainsKey (itemID)) {
					list.RemoveAt (index);
				} 
			}
				
		}

		/// <summary>
		/// Replaces the IDs allowed for one type at this level; the old entries, with any child
		/// tables they held, are discarded. A null or empty list leaves an empty map that denies
		/// every ID of that type, and duplicate IDs collapse to one entry.
		/// </summary>
		public virtual void setSecurityTreeItemCollection(int itemTypeID, ICollection<Int32?> list)
		{
			Int32? itemTypeKey = new Int32? (itemTypeID);
			HashMap<Int32?, HashEntry> entryMap = this.listEntry[itemTypeKey];
			if (entryMap == null) {
				entryMap = new HashMap<Int32?, HashEntry>();
				this.listEntry[itemTypeKey] = entryMap;
			} else {
				entryMap.Clear();
			}
			
			if (list != null && list.Count > 0) {
				foreach (Int32? itemKey in list) {
					HashEntry entry = new HashEntry();
					entry.ItemID = itemKey;
					entry.ItemTypeID = itemTypeID;
					// Entries in the root table (owner null) get no parent; entries in a child
					// table point back to the owning entry.
					if (owner == null) {
						entry.Parent = null;
						entry.ParentID = null;
					} else {
						entry.Parent = owner;
						entry.ParentID = owner.ItemID;
					}
					
					entryMap[itemKey] = entry;
				}
			}
		}

		/// <summary>
		/// Keyed by the entry's own ItemID, so an entry with the same ID replaces the earlier one.
		/// </summary>
		public virtual void putHashEntry(int itemTypeID, HashEntry item)
		{
			Int32? itemTypeKey = new Int32? (itemTypeID);
			HashMap<Int32?, HashEntry> entryMap = this.listEntry[itemTypeKey];
			if (entryMap == null) {
				entryMap = new HashMap<Int32?, HashEntry>();
				this.listEntry[itemTypeKey] = entryMap;
			}
			
			Int32? itemKey = item.ItemID;
			entryMap[itemKey] = item;
		}

		/// <summary>
		/// Finds or creates the parent entry at this level, then replaces its child IDs for
		/// itemTypeID; a newly created parent has no parent of its own, and an existing parent
		/// keeps its other child types.
		/// </summary>
		public virtual void setSecurityTreeItemCollection(int parentTypeID, Int32? parentID, int itemTypeID, ICollection<Int32?> list)
		{
			HashEntry parentEntry = this.getHashEntry(parentTypeID, parentID);
			if (parentEntry == null) {
				parentEntry = new HashEntry();
				parentEntry.ItemID = parentID;
				parentEntry.ItemTypeID = parentTypeID;
				parentEntry.Parent = null;
				parentEntry.ParentID = null;
				this.putHashEntry(parentTypeID, parentEntry);
			}
			
			parentEntry.HashSecurityPermission.setSecurityTreeItemCollection(itemTypeID, list);
		}

		/// <summary>
		/// Returns a fresh list of the registered IDs for the type, empty when the type is unknown;
		/// changing it does not affect the table.
		/// </summary>
		public virtual ICollection<Int32?> getSecurityTreeItemCollection(int itemTypeID)
		{
			int key = itemTypeID;
			IDictionary<Int32?, HashEntry> entryMap = this.getListHashEntry (key);
			List<Int32?> result = new List<Int32?> ();
			if (entryMap != null) {
				result.AddRange (entryMap.Keys);	// key
			}
			return result;
		}

		public virtual IDictionary<Int32?, HashEntry> getListHashEntry(int itemTypeID)
		{
			return this.listEntry[new Int32? (itemTypeID)];
		}
	}
}
