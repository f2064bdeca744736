/*
 * Extends the response contract with a variant that takes a context listener to resolve device
 * contexts.
 */
namespace GalviNia.action
{
	using GalviNia.device.context;

	public interface IDeviceResponse : IResponse
	{
		void takeDeviceResponse(IDeviceContextListener listener);
	}
}
