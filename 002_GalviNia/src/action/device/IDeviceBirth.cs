/*
 * Generic response handler that takes a device bridge of type B and a logger.
 */
namespace GalviNia.action.device
{
	using GalviNia.io;
	using GalviNia.logger;

	public interface IDeviceBirth<B> where B : IDeviceBridge
	{
		void takeResponse(B bridge, Logger logger);
	}
}
