/*
 * Operator right flags built with BitMask.getIntBit and tested by OperatorItem's alarm checks.
 */
using BitMask = TorneLor.utility.BitMask;

namespace FidoUniversal.jalroza.domain.mask
{
	public sealed class IOperatorRightMask
	{
		public static readonly int RIGHT_PHONE_ALARM = BitMask.getIntBit(1);
		public static readonly int RIGHT_MAIL_ALARM = BitMask.getIntBit(2);
	}
}
