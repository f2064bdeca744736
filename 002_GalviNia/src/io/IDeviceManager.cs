/*
 * Notified when a device connects, with its birth message and the socket it came on.
 */
namespace GalviNia.io
{
	using Sockets.Plugin;
	using GalviNia.message.bin;

	public interface IDeviceManager
	{
		void onDeviceConnect(BinBirth whois, TcpSocketClient socket);
	}
}
