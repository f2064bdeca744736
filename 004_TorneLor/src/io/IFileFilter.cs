namespace TorneLor.io
{
	/// <summary>
	/// Turns one row of a text file into the object kept for it; null drops the row.
	/// </summary>
	public interface IFileFilter
	{
		object filter(int rowIndex, string rowContent);
	}
}
