/*
 * Declares a contract for objects that carry a nullable process ID, readable and writable.
 */
namespace GalviNia
{
	public interface IOwner
	{
		int? ProcessID { get; set; }
	}
}
