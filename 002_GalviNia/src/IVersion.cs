/*
 * Holds the library's version string and an attribution string as compile-time constants.
 */
namespace GalviNia
{
	public static class IVersion
	{
		public const string VERSION = "2.0.1";

		public const string AUTHOR = "Powered by devteam";
	}
}
