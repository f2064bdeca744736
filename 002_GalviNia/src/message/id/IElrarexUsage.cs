/*
 * Usage variants numbered 0 to 2.
 */
namespace GalviNia.message.id
{
	public static class IElrarexUsage
	{
		public const int USAGE_ELRAREX = 0;

		public const int USAGE_ELRAREX_SQ = 1;

		public const int USAGE_ELRAREX_OPERATOR = 2;
	}
}
