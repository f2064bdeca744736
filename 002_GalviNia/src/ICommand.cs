/*
 * Declares a command contract with a single parameterless execute action.
 */
namespace GalviNia
{
	public interface ICommand
	{
		void execute();
	}
}
