namespace TorneLor.io
{
	/// <summary>
	/// Chooses the files of a listing by folder and name.
	/// </summary>
	public interface AFilenameFilter
	{
		bool accept(AFile dir, string name);
	}
}
