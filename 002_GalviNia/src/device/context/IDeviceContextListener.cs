/*
 * Resolves a device context from a message class type.
 */
namespace GalviNia.device.context
{
	public interface IDeviceContextListener
	{
		DeviceContext getDeviceContext(System.Type messageClass);
	}
}
