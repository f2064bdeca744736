/*
 * Page status codes 1 to 5, from present to pending.
 */
namespace GalviNia.message.id
{
	public static class IPageStatus
	{
		public const int PAGE_PRESENT = 1;

		public const int PAGE_MISSING = 2;

		public const int PAGE_CORRUPTED = 3;

		public const int PAGE_INCOMPLETE = 4;

		public const int PAGE_PENDING = 5;
	}
}
