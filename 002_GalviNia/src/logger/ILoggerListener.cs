/*
 * Sink for log entries with open state, an ID, an error counter increment and a write that reports
 * success.
 */
namespace GalviNia.logger
{
	public interface ILoggerListener
	{
		bool Open { get; }

		int? ListenerID { get; }

		bool close();

		void incErrors();

		bool write(LoggerEntry entry);
	}
}
