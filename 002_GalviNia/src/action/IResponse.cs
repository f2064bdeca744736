/*
 * Minimal response contract with a single take action.
 */
namespace GalviNia.action
{
	public interface IResponse
	{
		void takeResponse();
	}
}
