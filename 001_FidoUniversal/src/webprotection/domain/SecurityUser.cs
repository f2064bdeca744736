/*
 * Holds a user's identity, credentials, rights and tree permissions. Rights are kept in a map
 * keyed by right class, so each class holds at most one right and adding another of the same class
 * replaces it; tree permissions are a plain list whose emptiness decides hasTreePermission.
 */
using System;
using System.Collections.Generic;
using GalviNia.utility;

using FidoUniversal.domain;

namespace FidoUniversal.webprotection.domain
{
	
	public class SecurityUser
	{
		protected internal Int32? userID;
		protected internal String username;
		protected internal String password;
		protected internal String name;
		protected internal bool useEncryption;
		protected internal String domain;
		protected internal TorneLor.utility.IMap<Int32?, UserRight> listUserRight;
		protected internal List<TreePermission> listTreePermission = null;

		public SecurityUser ()
		{
		}

		public virtual Int32? UserID {
			get {
				return userID;
			}
			set {
				userID = value;
			}
		}

		public virtual bool hasUserID()
		{
			// IDs of 0 or below count as unset.
			return userID != null && (int) userID > 0;
		}

		public virtual IList<UserRight> ListUserRight {
			get  {
				// Builds a new list of the stored rights on each read, so adding to it does not
				// change the user.
				List<UserRight> result = new List<UserRight>();
				if (listUserRight != null) {
					result.AddRange(listUserRight.Values);
				}
				return result;
			}
			set {
				// Clears the existing rights first, then adds each item through addUserRight, so
				// for duplicate classes the last one wins and each right gets this user's ID; a
				// null value leaves an empty map.
				if (listUserRight == null) {
					listUserRight = new HashMap<Int32?, UserRight> ();
				} else {
					listUserRight.Clear ();
				}
				
				if (value == null || value.Count == 0) {
					return;
				}
				
				foreach (UserRight right in value) {
					addUserRight (right);
				}
			}
		}

		public virtual String Username {
			get {
				return username;
			}
			set {
				username = value;
			}
		}

		public virtual String Password {
			get {
				return password;
			}
			set {
				password = value;
			}
		}
		
		public virtual String Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}

		public virtual String Domain {
			get {
				return this.domain;
			}
			set {
				this.domain = value;
			}
		}

		public virtual UserRight getUserRight(Int32? rightClassID)
		{
			UserRight result = null;
			if (listUserRight != null) {
				result = listUserRight [rightClassID];
			}
			return result;
		}

		public virtual void addUserRight(UserRight right)
		{
			if (listUserRight == null) {
				listUserRight = new HashMap<Int32?, UserRight> ();
			}
			
			// A null right throws here. The right object itself is changed to carry this user's
			// current UserID, so UserID should be set before rights are added.
			Int32? classID = right.RightClassID;
			listUserRight.Remove (classID);
			right.UserID = userID;
			
			listUserRight [classID] = right;
		}

		public virtual List<TreePermission> ListTreePermission {
			get {
				return listTreePermission;
			}
			set {
				listTreePermission = value;
			}
		}

		public virtual bool hasTreePermission()
		{
			// A null list and an empty list both count as no tree permissions.
			return listTreePermission != null && listTreePermission.Count > 0;
		}

		public virtual bool UseEncryption {
			get {
				return useEncryption;
			}
			set {
				useEncryption = value;
			}
		}
	}
}
