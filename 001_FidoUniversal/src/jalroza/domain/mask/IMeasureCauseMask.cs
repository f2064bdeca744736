/*
 * Cause flags built with BitMask.getIntBit. isMaskSet returns false for a null mask and otherwise
 * defers to BitMaskUtility.areBitsSet.
 */
using BitMask = TorneLor.utility.BitMask;
using BitMaskUtility = TorneLor.utility.BitMaskUtility;

namespace FidoUniversal.jalroza.domain.mask
{
	public sealed class IMeasureCauseMask
	{

		public static readonly int CAUSE_SHORT_CHARTABLE = BitMask.getIntBit(1);
		public static readonly int CAUSE_RESAMPLED_INTENSIVE = BitMask.getIntBit(2);
		public static readonly int CAUSE_G2O_MEASURE = BitMask.getIntBit(3);
		public static readonly int CAUSE_UNINSTALLED_DEVICE_MEASURE = BitMask.getIntBit(4);
		public static readonly int CAUSE_NOT_OFFICIAL = BitMask.getIntBit(32);

		/// <summary>
		/// A null mask gives false without calling areBitsSet, so callers need no null check.
		/// </summary>
		public static bool isMaskSet(int? causeMask, int mask)
		{
			return causeMask != null && BitMaskUtility.areBitsSet(mask, (int)causeMask);
		}
	}
}
