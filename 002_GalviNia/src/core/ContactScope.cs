using GalviNia.message.id;

namespace GalviNia.core
{
	/// <summary>
	/// Contact scopes the core gives a device activity, in the codes of IContactScope.
	/// </summary>
	public static class ContactScope
	{
		public const int SYNC_GREEN = IContactScope.CONTACT_SCOPE_LIFECYCLE;
	}
}
