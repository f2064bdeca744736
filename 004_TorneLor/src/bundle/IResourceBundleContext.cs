namespace TorneLor.bundle
{
	/// <summary>
	/// Localized text lookup: a key holds a list of strings, read whole or one index at a time.
	/// </summary>
	public interface IResourceBundleContext
	{
		string[] getStringArray(string key);

		string getStringArray(string key, int index);
	}
}
