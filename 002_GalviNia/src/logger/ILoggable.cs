/*
 * Gives an object a settable Logger property.
 */
namespace GalviNia.logger
{
	public interface ILoggable
	{
		Logger Logger { get; set; }
	}
}
