namespace GalviNia.message.id
{
	/// <summary>
	/// Activity scope codes: 10 to 12 for user actions and 20 to 21 for device actions.
	/// </summary>
	public static class IActivityScope
	{
		public const int USER_REQUEST_BIN = 10;

		public const int USER_REQUEST_SMS = 11;

		public const int USER_REVIEW = 12;

		public const int DEVICE_CONTACT = 20;

		public const int DEVICE_SMS = 21;
	}
}
