namespace GalviNia.message.rrj
{
	/// <summary>
	/// Product IDs that an application sends in its revision message.
	/// </summary>
	public static class IApplicationName
	{
		public const int FIDO_C_ID = 1;
	}
}
