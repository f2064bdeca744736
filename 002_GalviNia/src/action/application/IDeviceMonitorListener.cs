/*
 * Callbacks for watching a device: lifecycle events (abort, exit), connection attempts and their
 * outcome, with one failure overload carrying no connection, plus monitor and birth messages.
 */
namespace GalviNia.action.application
{
	using GalviNia.message.bin;
	using GalviNia.message.tcp;

	public interface IDeviceMonitorListener
	{
		void onAbort();

		void onExit();

		void onConnectionAttempt(TcpDeviceConnection connection);

		void onConnectionSuccess(TcpDeviceConnection connection);

		void onConnectionFailure(TcpDeviceConnection connection);

		void onConnectionFailure();

		void onMonitor(BinDeviceMonitor monitor);

		void onBirth(BinBirth birth);
	}
}
