using GalviNia.message.id;

namespace GalviNia.core
{
	/// <summary>
	/// Activity scopes the core writes into the activities of a device session, in the codes of
	/// IActivityScope.
	/// </summary>
	public static class ActivityScope
	{
		public const int CONNECTION = IActivityScope.DEVICE_CONTACT;
	}
}
