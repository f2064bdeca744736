/*
 * Callbacks for a logging client: connection outcome by host and port, per-message success or
 * failure with TCP headers, exceptions as text and incoming logging data.
 */
namespace GalviNia.action.application
{
	using GalviNia.account;
	using GalviNia.message.tcp;

	public interface IApplicationLoggerListener
	{
		void onConnectionFailure(string hostname, int port);

		void onConnectionSuccess(string hostname, int port, LoggerAccount account);

		void onLoggingMessageFailure(TcpHeader request);

		void onLoggingMessageSuccess(TcpHeader request, TcpHeader response);

		void onException(string cause);

		void onDataArrives(TcpHeader header, TcpLogging message);
	}
}
