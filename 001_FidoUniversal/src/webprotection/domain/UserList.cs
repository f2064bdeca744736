/*
 * Converts users between the FidoUser domain form and the TxtUser message form, and keeps a list
 * of TxtUser objects with a CRC32 checksum over their contents. The checksum is built once from a
 * text rendering of each user and, when enabled, their permissions, then cached until clear or
 * refresh. The static encode, decode and filter methods all lock on the UserList type, so calls to
 * any of them from different threads run one at a time. Rights travel in TxtUser as an operator ID
 * plus a bit mask for two right classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TorneLor.utility;
using FidoUniversal.domain;
using GalviNia.crc;
using GalviNia.message.txt;
using GalviNia.utility;

namespace FidoUniversal.webprotection.domain{
	
	public class UserList{
		
		private IList<TxtUser> listUsers;
		/// <summary>
		/// Cached checksum; null means it has not yet been computed for the current list.
		/// </summary>
		private Int32? crc;
		
		/// <summary>
		/// Decides whether Crc includes each user's permissions.
		/// </summary>
		private bool includeTreePermissions;
		
		public UserList(){
		}
		
		public virtual void clear(){
			// Empties the list in place before dropping it, so a list passed to an earlier refresh
			// is emptied as well when clear or refresh runs again.
			if (listUsers != null) {
				listUsers.Clear ();
			}
			listUsers = null;
			
			this.crc = null;
		}
		
		public virtual void refresh(IList<TxtUser> list, bool includeTreePermissions){
			clear ();
			
			// The caller's list is stored as is, so changing it later leaves the cached Crc stale
			// until the next refresh.
			this.listUsers = list;
			this.includeTreePermissions = includeTreePermissions;
		}
		
		/// <summary>
		/// Gets the checksum as string.
		/// </summary>
		/// <value>The checksum.</value>
		public virtual String Checksum{
			get {
				Int32? crc = Crc;
				if (crc != null)
				{
					// Lowercase hexadecimal without padding, e.g. 255 becomes "ff"; the empty
					// string is returned only if Crc yields null.
					return crc.Value.ToString("x");
				}
				return "";
			}
		}
		
		/// <summary>
		/// Gets the crc.
		/// </summary>
		/// <value>The crc.</value>
		public virtual Int32? Crc{
			get {
				if (this.crc == null) {
					// The hashed text has the form
					// N_count[{username-fullname-password-operatorID-rightsMask}P_n[{...}]...], so
					// any change to these fields, to the user count or to the user order changes
					// the CRC; null users are skipped but still counted in N_.
					AStringBuilder builder = new AStringBuilder();
					builder.Append("N_").Append(listUsers != null ? listUsers.Count : 0).Append("[");
					if (listUsers != null && listUsers.Count > 0) {
						foreach (TxtUser user in listUsers) {
							if (user != null) {
								builder.Append("{");
								builder.Append(user.Username).Append("-");
								builder.Append(user.Fullname).Append("-");
								builder.Append(user.Password).Append("-");
								builder.Append(user.OperatorID).Append("-");
								builder.Append(user.RightsMask);
								builder.Append("}");
								
								// Permissions are included only when requested at refresh and the
								// user reports having some.
								if (includeTreePermissions && user.hasPermissions()) {
									IList<TxtUserPermission> listPermission = user.listPermissions();
									builder.Append("P_").Append(listPermission != null ? listPermission.Count : 0).Append("[");
									appendListPermissionChecksum(builder, listPermission);
									builder.Append("]");
								}
							}
						}
					}
					builder.Append("]");
					CRC32 crc32 = new CRC32();
					this.crc = crc32.calculate(builder.ToString());
				}
				return this.crc;
			}
		}
		
		private void appendListPermissionChecksum(AStringBuilder result, IList<TxtUserPermission> list){
			foreach (TxtUserPermission permission in list) {
				appendPermissionChecksum(result, permission);
			}
		}
		
		private void appendPermissionChecksum(AStringBuilder result, TxtUserPermission permission){
			// Each permission renders as {itemID-itemTypeID-rightTypeID-parentID-childID}, in list
			// order.
			result.Append("{");
			result.Append(permission.ItemID).Append("-");
			result.Append(permission.ItemTypeID).Append("-");
			result.Append(permission.RightTypeID).Append("-");
			result.Append(permission.ParentID).Append("-");
			result.Append(permission.ChildID);
			result.Append("}");
		}

		public virtual IList<TxtUser> ListUsers {
			get {
				return listUsers;
			}
		}
		
		/// <summary>
		/// Returns null for a null user. With encryptPassword, the password is replaced by the
		/// LoginUser MD5 digest of username and password; rights are folded into OperatorID and
		/// RightsMask only when includeUserRight is set, and tree permissions are copied only when
		/// requested and present.
		/// </summary>
		public static TxtUser encodeUser(FidoUser user, bool includeUserRight, bool includeTreePermissions, bool encryptPassword){
			lock(typeof(UserList)) {
				TxtUser result = null;
				if (user != null) {
					result = new TxtUser();
					result.Username = user.Username;
					result.Fullname = user.Name;
					if (encryptPassword) {
						LoginUser login = new LoginUser ();
						login.Username = user.Username;
						login.Password = user.Password;
						result.Password = LoginUser.getMd5 (login);
					} else {
						result.Password = user.Password;
					}
					
					if (includeUserRight) {
						encodeUserRights(result, user.ListRights);
					}
					
					IList<TreePermission> listPermission = user.ListPermissions;
					if (includeTreePermissions && listPermission != null && listPermission.Count > 0) {
						List<TxtUserPermission> listTxtPermission = new List<TxtUserPermission>(listPermission.Count);
						IEnumerator<TreePermission> e = listPermission.GetEnumerator();
						TxtUserPermission txtPermission = null;
						while(e.MoveNext()) {
							txtPermission = encodeTreePermission(e.Current);
							// Null permissions in the source list are skipped.
							if (txtPermission != null) {
								listTxtPermission.Add(txtPermission);
							}
						}

						result.pushPermissions(listTxtPermission);
					}
				}
				return result;
			}
		}
		
		private static TxtUserPermission encodeTreePermission(TreePermission permission){
			TxtUserPermission result = null;
			if (permission != null) {
				result = new TxtUserPermission();
				result.ItemID = permission.ItemID;
				result.ItemTypeID = permission.ItemTypeID;
				result.RightTypeID = permission.RightTypeID;
				result.ParentID = permission.ParentID;
				result.ChildID = permission.ChildID;
				result.blow ();
			}
			return result;
		}
		
		/// <summary>
		/// Encodes the user rights.
		/// </summary>
		/// <param name="user"></param>
		/// <param name="list"></param>
		private static void encodeUserRights(TxtUser user, IList<UserRight> list){
			// Starts null so a user with no matching rights gets a null mask rather than 0. Class
			// 0 sets OperatorID from the right's type; classes 10001 and 100042 each set one mask
			// bit when their type is non-null and non-zero; other classes are ignored.
			Int32? rightsMask = null;
			if (list != null && list.Count > 0) {
				IEnumerator<UserRight> e = list.GetEnumerator();
				while (e.MoveNext()) {
					UserRight right = e.Current;
					if (right != null) {
						if (right.RightClassID != null) {
							if (right.RightClassID == 0) {
								user.OperatorID = right.RightTypeID;
							} else if (right.RightTypeID != null 
							           && right.RightTypeID != 0) {
								if (right.RightClassID == 10001) {
									rightsMask = addRight(rightsMask, TxtUser.RIGHT_ZERO_MEASURE_SELECT);
								} else if (right.RightClassID == 100042) {
									rightsMask = addRight(rightsMask, TxtUser.RIGHT_WEBPROCAT_MEASURE_TP_FREE);
								}
							}
						}
					}
				}
			}
			user.RightsMask = rightsMask;
		}
		
		private static Int32? addRight(Int32? result, int right){
			// A null mask is treated as 0 before the bit is set, so the first right turns null
			// into a mask with just that bit.
			if (result == null) {
				result = 0;
			}
			result = BitMaskUtility.setBitSet(right, (int) result, true);
			return result;
		}
		
		public static FidoUser decodeUser(TxtUser user, bool includeTreePermissions){
			lock(typeof(UserList)) {
				// Returns null for a null user. The password is copied unchanged, ListRights is
				// always assigned with at least the operator right, and tree permissions are
				// copied only when requested and present.
				FidoUser result = null;
				if (user != null) {
					result = new FidoUser ();
					result.Username = user.Username;
					result.Name = user.Fullname;
					result.Password = user.Password;
					result.ListRights = decodeUserRights (user.OperatorID, user.RightsMask);
					IList<TxtUserPermission> list = user.listPermissions();
					if (includeTreePermissions && list != null && list.Count > 0) {
						List<TreePermission> listPermission = new List<TreePermission>(list.Count);
						IEnumerator<TxtUserPermission> e = list.GetEnumerator();
						TreePermission permission = null;
						while (e.MoveNext()) {
							permission = decodeTreePermission(e.Current);
							if (permission != null) {
								listPermission.Add(permission);
							}
						}
						result.ListPermissions = listPermission;
					}
				}
				return result;
			}
		}
		
		private static TreePermission decodeTreePermission(TxtUserPermission permission){
			TreePermission result = null;
			if (permission != null) {
				result = new TreePermission();
				result.ItemID = permission.ItemID;
				result.ItemTypeID = permission.ItemTypeID;
				result.RightTypeID = permission.RightTypeID;
				result.ParentID = permission.ParentID;
				result.ChildID = permission.ChildID;
			}
			return result;
		}
		
		private static List<UserRight> decodeUserRights(Int32? operatorID, Int32? rightMask){
			// Reverses the rights encoding: each set mask bit becomes a right of class 10001 or
			// 100042 with type 0, and the class 0 operator right is always added last, with type 1
			// when OperatorID is null. Example: a null mask and a null operator give one right,
			// class 0 with type 1.
			UserRight right = null;
			List<UserRight> result = new List<UserRight>();
			if (rightMask != null && rightMask > 0) {
				if (BitMaskUtility.areBitsSet (TxtUser.RIGHT_ZERO_MEASURE_SELECT, (int) rightMask)) {
					right = new UserRight ();
					right.RightClassID = 10001;
					right.RightTypeID = 0;		/* NO RIGHT */
					result.Add (right);
				}
				
				if (BitMaskUtility.areBitsSet (TxtUser.RIGHT_WEBPROCAT_MEASURE_TP_FREE, (int) rightMask)) {
					right = new UserRight ();
					right.RightClassID = 100042;
					right.RightTypeID = 0;		/* NO RIGHT */
					result.Add (right);
				}
			}

			if (operatorID == null) {
				operatorID = 1;
			}

			right = new UserRight ();
			right.RightClassID = 0;
			right.RightTypeID = operatorID;
			result.Add (right);

			return result;
		}
		
		/// <summary>
		/// To be sure, removing the built-in service user
		/// </summary>
		/// <param name="list">List.</param>
		public static void filterUsers(IList<FidoUser> list){
			lock(typeof(UserList)) {
				if (list != null && list.Count > 0) {
					// Walks from the end and stops after the first match, so only the last user
					// named AUTOMA is removed; the name comparison is case-sensitive.
					for (int index=list.Count-1; index >= 0; index--) {
						FidoUser user = list[index];
						if (user != null && user.Username != null && user.Username.Equals("AUTOMA")) {
							list.RemoveAt(index);
							break;
						}
					}
				}
			}
		}
	}
}
