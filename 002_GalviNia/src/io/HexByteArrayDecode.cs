/*
 * Wraps an int array as a byte source in which getByte returns -1 for any index it can't read;
 * hasByte tests for that value.
 */
namespace GalviNia.io
{
	using System;
	using System.Collections.Generic;

	public class HexByteArrayDecode
	{

		internal int[] bytes;

		internal long maxAddress;

		public virtual long MaxAddress
		{
			get
			{
				return maxAddress;
			}
			set
			{
				maxAddress = value;
			}
		}

		internal HexByteArrayDecode(int[] bytes)
		{
			this.bytes = bytes;
		}

		public virtual IList<int?> ListIndexes
		{
			get
			{
				return null;
			}
		}

		public virtual bool hasByte(int index)
		{
			return !(getByte(index) == -1);
		}

		/// <summary>
		/// Any exception on lookup, including an out-of-range index or an array released by
		/// dispose, yields -1, so a stored -1 also reads as absent.
		/// </summary>
		public virtual int getByte(int index)
		{
			int result = -1;
			try
			{
				result = bytes[index];
			}
			catch (Exception)
			{
				result = -1;
			}
			return result;
		}

		public virtual void dispose()
		{
			bytes = null;
		}
	}
}
