/*
 * File measure types are always chartable. SHORT or null types need CAUSE_SHORT_CHARTABLE set in
 * the cause mask, and a null mask is treated as 0.
 */
using BitMaskUtility = TorneLor.utility.BitMaskUtility;

using IMeasureCauseMask = FidoUniversal.jalroza.domain.mask.IMeasureCauseMask;

namespace FidoUniversal.jalroza.domain.id
{
	public sealed class IChartable
	{

		public static bool isChartable(int? measureTypeID, int? measureCauseMask)
		{
			measureCauseMask = measureCauseMask == null ? 0 : measureCauseMask;
			return (!IMeasureTypeID.isFileMeasureType(measureTypeID)) ? BitMaskUtility.areBitsSet(IMeasureCauseMask.CAUSE_SHORT_CHARTABLE, (int)measureCauseMask) : true;
		}
	}
}
