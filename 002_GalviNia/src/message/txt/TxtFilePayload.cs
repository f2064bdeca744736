/*
 * Carries one chunk of file data: the payload bytes plus the progressive, size,
 * sequenceProgressive and sequenceSize counters. OperationID is fixed to FILE_PAYLOAD, and
 * ActivityID reads null and discards writes.
 */
using GalviNia.encode.annotation;
using System;
namespace GalviNia.message.txt
{
	public class TxtFilePayload : TxtMessage
	{
		/// <summary>
		/// data is declared first but has the highest Order, 5, which places the bytes after all
		/// four counters: progressive 1, size 2, sequenceProgressive 3 and sequenceSize 4.
		/// </summary>
		[IEncoder(Order = 5)]
		private ByteArray data;

		[IEncoder(Order = 1)]
		private Nullable<int> progressive;

		[IEncoder(Order = 3)]
		private Nullable<int> sequenceProgressive;

		[IEncoder(Order = 4)]
		private Nullable<int> sequenceSize;

		[IEncoder(Order = 2)]
		private Nullable<int> size;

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
				return new Nullable<int>(FILE_PAYLOAD);
			}
		}

		public virtual ByteArray Data
		{
			get
			{
				return this.data;
			}
			set
			{
				this.data = value;
			}
		}

		public virtual Nullable<int> Progressive
		{
			get
			{
				return this.progressive;
			}
			set
			{
				this.progressive = value;
			}
		}

		public virtual Nullable<int> SequenceProgressive
		{
			get
			{
				return this.sequenceProgressive;
			}
			set
			{
				this.sequenceProgressive = value;
			}
		}

		public virtual Nullable<int> SequenceSize
		{
			get
			{
				return this.sequenceSize;
			}
			set
			{
				this.sequenceSize = value;
			}
		}

		public virtual Nullable<int> Size
		{
			get
			{
				return this.size;
			}
			set
			{
				this.size = value;
			}
		}
	}
}
