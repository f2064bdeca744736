namespace TorneLor.zip
{
	/// <summary>
	/// Extracts an archive to a folder, or, when the target is the archive's own path or another
	/// file, replaces that file with the archive's single entry.
	/// </summary>
	public interface IUnzipper
	{
		void Extract(string archivePath, string targetPath);
	}
}
