/*
 * Sparse variant of HexByteArrayDecode, backed by a sorted map from address to byte value, where a
 * missing address reads as -1.
 */
namespace GalviNia.io
{
	using SortedMap = TorneLor.utility.SortedMap<int?, int?>;
	using System;
	using System.Collections.Generic;

	public class HexByteMapDecode : HexByteArrayDecode
	{

		internal SortedMap mapBytes;

		internal HexByteMapDecode(SortedMap mapBytes) : base(null)
		{
			this.mapBytes = mapBytes;
		}

		public override IList<int?> ListIndexes
		{
			get
			{
				// Lists each key that starts a new run of consecutive addresses: keys 0, 1, 2, 10,
				// 11 give 0 and 10.
				IList<int?> listIndexes = new List<int?>();
				if (mapBytes != null && mapBytes.Count > 0)
				{
					int prevIndex = 0;
					IEnumerator<int?> e = mapBytes.Keys.GetEnumerator();
					while (e.MoveNext())
					{
						int index = e.Current.Value;
						if (index != prevIndex + 1)
						{
							listIndexes.Add(index);
						}
						prevIndex = index;
					}
				}
				return listIndexes;
			}
		}

		public override int getByte(int index)
		{
			int? result;
			result = null;
			try
			{
				result = mapBytes[index];
			}
			catch (Exception)
			{
				// A lookup that throws and a null value both end as -1.
				result = null;
			}
			if (result != null)
			{
				return (int)result;
			}
			return -1;
		}

		public override void dispose()
		{
			base.dispose();
			if (mapBytes != null)
			{
				// Clears the caller-supplied map object itself, not a copy, so any other holder of
				// it sees it emptied.
				mapBytes.Clear();
			}
		}

	}
}
