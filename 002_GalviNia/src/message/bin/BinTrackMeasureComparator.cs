using TorneLor.utility;
using System.Collections.Generic;

namespace GalviNia.message.bin
{
	/// <summary>
	/// Compara oggetti BinTrackMeasure utilizzando vari criteri.
	/// </summary>
	public class BinTrackMeasureComparator : IComparer<BinTrackMeasure>
	{


		private readonly bool keyComparision;
		private readonly bool pageComparision;
		private readonly bool samplerComparison;

		/// <param name="keyComparision"> true per confrontare le chiavi </param>
		/// <param name="samplerComparison"> true per confrontare il sampler presente nella chiave </param>
		/// <param name="pageComparision"> true per confrontare il dato pagina </param>
		public BinTrackMeasureComparator(bool keyComparision, bool samplerComparison, bool pageComparision)
		{
			this.keyComparision = keyComparision;
			this.samplerComparison = samplerComparison;
			this.pageComparision = pageComparision;
		}

		/// <summary>
		/// Each enabled group is folded into the running result, so earlier groups decide ties
		/// first: key dates, then sampler mask, then outer dates. Null measures or keys throw
		/// unless both sides are the same reference.
		/// </summary>
		public virtual int Compare(BinTrackMeasure o1, BinTrackMeasure o2)
		{
			if (o1 == o2)
			{
				return 0;
			}

			int val = 0;

			if (keyComparision)
			{
				val = CompareUtility.compare(val, o1.Key.BeginDateTime, o2.Key.BeginDateTime);
				val = CompareUtility.compare(val, o1.Key.EndDateTime, o2.Key.EndDateTime);
			}

			if (samplerComparison)
			{
				val = CompareUtility.compare(val, o1.Key.SamplerMask, o2.Key.SamplerMask);
			}

			if (pageComparision)
			{
				val = CompareUtility.compare(val, o1.BeginDateTime, o2.BeginDateTime);
				val = CompareUtility.compare(val, o1.EndDateTime, o2.EndDateTime);
			}

			return val;
		}
	}

}
