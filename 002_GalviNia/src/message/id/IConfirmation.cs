/*
 * Confirmation states 0 to 3, with 0 meaning undefined.
 */
namespace GalviNia.message.id
{
	public static class IConfirmation
	{
		public const int CONFIRMATION_UNDEFINED = 0;

		public const int CONFIRMATION_FAILURE = 1;

		public const int CONFIRMATION_SUCCESS = 2;

		public const int CONFIRMATION_PENDING = 3;
	}
}
