/*
 * Account type codes as distinct single bits, 1 through 32, so they can be combined into masks.
 */
namespace GalviNia.account
{
	public static class IAccountType
	{
		public const int ACCOUNT_COMMAND = 1;

		public const int ACCOUNT_DEVICE = 2;

		public const int ACCOUNT_GATEWAY = 4;

		public const int ACCOUNT_LISTENER = 8;

		public const int ACCOUNT_LOGGER = 16;

		public const int ACCOUNT_RETRIEVER = 32;
	}
}
