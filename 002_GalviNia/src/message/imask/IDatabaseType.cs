namespace GalviNia.message.imask
{
	/// <summary>
	/// Marks a message block that is stored as a database record.
	/// </summary>
	public interface IDatabaseType
	{
	}
}
