namespace TorneLor.io
{
	/// <summary>
	/// Chooses the files of a listing by the file itself.
	/// </summary>
	public interface AFileFilter
	{
		bool accept(AFile file);
	}
}
