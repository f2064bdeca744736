/*
 * Abstract base for an account reached at a host and port. It holds an ID, scope mask, status and
 * last-update time, and each field is tagged with an IEncoder order. Subclasses supply only
 * AccountType. The helper methods answer presence and bit tests, and ToString renders a one-line
 * summary. Equality depends only on the runtime type plus accountID.
 */
using GalviNia.encode.annotation;
using System;
using GalviNia.utility;
using TorneLor.utility;

namespace GalviNia.account
{
	public abstract class Account
	{
		public const int STATE_UNDEFINED = 0;
		public const int STATE_DEFINED = 1;

		[IEncoder(Order = 1)]
		private int? accountID;
		[IEncoder(Order = 2)]
		private string hostname;
		[IEncoder(Order = 6)]
		private DateTime lastUpdate;
		[IEncoder(Order = 3)]
		private int? port;
		[IEncoder(Order = 4)]
		private int? scopeMask;
		[IEncoder(Order = 5)]
		private int? status;

		/// <summary>
		/// New accounts start with status 1, which ToString renders as "available".
		/// </summary>
		protected Account()
		{
			status = 1;
		}

		public abstract int AccountType { get; }

		public virtual int? AccountID
		{
			get
			{
				return accountID;
			}
			set
			{
				this.accountID = value;
			}
		}


		public virtual string Hostname
		{
			get
			{
				return hostname;
			}
			set
			{
				this.hostname = value;
			}
		}


		public virtual int? Port
		{
			get
			{
				return port;
			}
			set
			{
				this.port = value;
			}
		}


		public virtual int? ScopeMask
		{
			get
			{
				return scopeMask;
			}
			set
			{
				this.scopeMask = value;
			}
		}


		public virtual int? Status
		{
			get
			{
				return status;
			}
			set
			{
				this.status = value;
			}
		}


		public virtual DateTime LastUpdate
		{
			get
			{
				return lastUpdate;
			}
			set
			{
				this.lastUpdate = value;
			}
		}

		/// <summary>
		/// True when any bit of mask is also set in scopeMask, and false when no mask is stored.
		/// With scopeMask 6, mask 2 gives 2, so the result is true; mask 1 gives 0, so the result
		/// is false.
		/// </summary>
		public virtual bool hasScopeMask(int mask)
		{
			if (scopeMask != null)
			{
				int? res = scopeMask & mask;
				return res != 0 || res == null;
			}
			return false;
		}

		public virtual bool hasStatus(int? status)
		{
			if (status == null || this.status == null)
			{
				return false;
			}
			return this.status.Equals(status);
		}

		/// <summary>
		/// Only a positive ID counts: 0, a negative value or null give false. hasPort follows the
		/// same rule.
		/// </summary>
		public virtual bool hasAccountID()
		{
			if (accountID != null)
			{
				return accountID > 0;
			}
			return false;
		}

		public virtual bool hasPort()
		{
			if (port != null)
			{
				return port > 0;
			}
			return false;
		}

		public override string ToString()
		{
			AStringBuilder builder = new AStringBuilder();
			builder.Append("(").Append(GetType().Name).Append(") #");
			if (accountID == null)
			{
				builder.Append("(?)");
			}
			else
			{
				builder.Append(accountID);
			}
			if (hostname != null && hostname.Length > 0)
			{
				builder.Append(" host(");
				if (hostname == null)
				{
					builder.Append("hostname");
				}
				else
				{
					builder.Append(hostname);
				}
				builder.Append(":");
				if (port == null)
				{
					builder.Append("port");
				}
				else
				{
					builder.Append(port);
				}
				builder.Append(")");
			}
			// Status 0 or null prints "unknow". Values other than 0, 1, 2 and 4 leave the
			// parentheses empty, so status 3 gives " status()".
			builder.Append(" status(");
			if (status == null)
			{
				builder.Append("unknow");
			}
			else
			{
				switch (status.Value)
				{
					case 1:
						builder.Append("available");
						break;
					case 2:
						builder.Append("busy");
						break;
					case 4:
						builder.Append("connected");
						break;
					case 0:
						builder.Append("unknow");
						break;
					default:
						break;
				}
			}
			builder.Append(")");
			return builder.ToString();
		}

		/// <summary>
		/// Two accounts are equal when their runtime types match and GetHashCode agrees, which here
		/// means the same accountID. Two accounts of the same type with null IDs are therefore
		/// equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (GetType() != obj.GetType())
			{
				return false;
			}
			Account copy = (Account) obj;
			return GetHashCode() == copy.GetHashCode();
		}

		/// <summary>
		/// Only accountID feeds the hash: ID 5 gives 29*7+5 = 208, and null gives 203.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 7;
			hash = 29*hash + (accountID != null ? accountID.GetHashCode() : 0);
			return hash;
		}
	}
}
