/*
 * Describes a file-transfer control message: file name, mode, hash, packet size and total packets,
 * a transferScope code for the step of the exchange, and a count plus a list of Range entries for
 * success packets. The Scope properties turn transferScope into booleans, and each returns false
 * when it is null. OperationID is fixed to FILE_CONTROL, and ActivityID reads null and discards
 * writes.
 */
using GalviNia.encode.annotation;
using System;
using System.Collections.Generic;
namespace GalviNia.message.txt
{
	public class TxtFileControl : TxtMessage
	{
		public const int SCOPE_INIT_FILE_SERVER = 0;

		public const int SCOPE_INIT_REQUEST = 1;

		public const int SCOPE_SESSION_CHECK_REQUEST = 2;

		/// <summary>
		/// SCOPE_STORE_REQUEST shares the value 0 with SCOPE_INIT_FILE_SERVER, so ScopeStoreRequest
		/// and ScopeInitServerRequest both return true for the same scope and cannot tell the two
		/// apart.
		/// </summary>
		public const int SCOPE_STORE_REQUEST = 0;

		public const int SCOPE_SUCCESS_RESULT = 11;

		public const int SCOPE_ERROR_RESULT = 12;

		public const int SCOPE_RANGE_RESULT = 13;

		[IEncoder(Order = 1)]
		private string name;

		[IEncoder(Order = 2)]
		private Nullable<int> mode;

		[IEncoder(Order = 3)]
		private string hash;

		[IEncoder(Order = 4)]
		private Nullable<int> packetSize;

		[IEncoder(Order = 5)]
		private Nullable<int> totalPackets;

		[IEncoder(Order = 6)]
		private Nullable<int> transferScope;

		/// <summary>
		/// successPackets and listSuccessPackets are tied by name strings: this field is the SizeOf
		/// the list, and the list Loops on this field with Range elements. Renaming either field
		/// therefore means updating both attribute strings.
		/// </summary>
		[IEncoder(SizeOf = "listSuccessPackets", Order = 7)]
		private Nullable<int> successPackets;

		[ICollectionEncoder(Loop = "successPackets", Value = typeof(Range)), IEncoder(Order = 8)]
		private List<Range> listSuccessPackets;

		public override Nullable<int> ActivityID
		{
			get
			{
				return default(Nullable<int>);
			}
			set
			{
			}
		}

		public override Nullable<int> OperationID
		{
			get
			{
				return new Nullable<int>(FILE_CONTROL);
			}
		}

		public virtual string Hash
		{
			get
			{
				return this.hash;
			}
			set
			{
				this.hash = value;
			}
		}

		public virtual List<Range> ListSuccessPackets
		{
			get
			{
				return this.listSuccessPackets;
			}
			set
			{
				this.listSuccessPackets = value;
			}
		}

		public virtual Nullable<int> Mode
		{
			get
			{
				return this.mode;
			}
			set
			{
				this.mode = value;
			}
		}

		public virtual string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public virtual Nullable<int> PacketSize
		{
			get
			{
				return this.packetSize;
			}
			set
			{
				this.packetSize = value;
			}
		}

		public virtual Nullable<int> SuccessPackets
		{
			get
			{
				return this.successPackets;
			}
			set
			{
				this.successPackets = value;
			}
		}

		public virtual Nullable<int> TotalPackets
		{
			get
			{
				return this.totalPackets;
			}
			set
			{
				this.totalPackets = value;
			}
		}

		public virtual Nullable<int> TransferScope
		{
			get
			{
				return this.transferScope;
			}
			set
			{
				this.transferScope = value;
			}
		}

		/// <summary>
		/// Returns true only for a scope of 1, the value of SCOPE_INIT_REQUEST; a null scope takes
		/// the false branch before any comparison. For example, transferScope 2 gives false here
		/// and true from ScopeSessionCheckRequest.
		/// </summary>
		public virtual bool ScopeInitRequest
		{
			get
			{
				if (this.transferScope.HasValue)
				{
					int? nullable = this.transferScope;
					int num = 1;
					return nullable.GetValueOrDefault() == num & nullable.HasValue;
				}
				return false;
			}
		}

		public virtual bool ScopeSessionCheckRequest
		{
			get
			{
				if (this.transferScope.HasValue)
				{
					int? nullable = this.transferScope;
					int num = 2;
					return nullable.GetValueOrDefault() == num & nullable.HasValue;
				}
				return false;
			}
		}

		public virtual bool ScopeStoreRequest
		{
			get
			{
				if (this.transferScope.HasValue)
				{
					int? nullable = this.transferScope;
					int num = 0;
					return nullable.GetValueOrDefault() == num & nullable.HasValue;
				}
				return false;
			}
		}

		public virtual bool ScopeInitServerRequest
		{
			get
			{
				if (this.transferScope.HasValue)
				{
					int? nullable = this.transferScope;
					int num = 0;
					return nullable.GetValueOrDefault() == num & nullable.HasValue;
				}
				return false;
			}
		}

		/// <summary>
		/// Unlike the other Scope properties, this one compares against the named constant rather
		/// than a literal, so transferScope 11 is the only value that gives true.
		/// </summary>
		public virtual bool ScopeSuccessResult
		{
			get
			{
				if (this.transferScope.HasValue)
				{
					int? nullable = this.transferScope;
					int num = SCOPE_SUCCESS_RESULT;
					return nullable.GetValueOrDefault() == num & nullable.HasValue;
				}
				return false;
			}
		}
	}
}
