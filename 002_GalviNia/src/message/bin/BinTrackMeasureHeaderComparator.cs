/*
 * Orders bin headers by the BinTrackMeasure each carries, delegating to a
 * BinTrackMeasureComparator built with all three flags true; the same reference compares equal
 * without unpacking.
 */
using System.Collections.Generic;

namespace GalviNia.message.bin
{
	public class BinTrackMeasureHeaderComparator : IComparer<BinHeader>
	{
		private readonly BinTrackMeasureComparator comparator;

		public BinTrackMeasureHeaderComparator()
		{
			comparator = new BinTrackMeasureComparator(true, true, true);
		}

		public virtual int Compare(BinHeader o1, BinHeader o2)
		{
			if ((object)o1 == (object)o2)
			{
				return 0;
			}

			BinTrackMeasure m1 = o1.getContent<BinTrackMeasure>();
			BinTrackMeasure m2 = o2.getContent<BinTrackMeasure>();

			return comparator.Compare(m1, m2);
		}
	}

}
