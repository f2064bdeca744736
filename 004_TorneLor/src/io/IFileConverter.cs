namespace TorneLor.io
{
	/// <summary>
	/// Converts a text row of a file to its element and back; M names the message family the
	/// elements come from.
	/// </summary>
	public interface IFileConverter<M, T>
	{
		T convert(string text, int row);

		string text(T element);
	}
}
