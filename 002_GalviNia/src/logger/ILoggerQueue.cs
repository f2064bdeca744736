/*
 * Queue contract that accepts entries one at a time and flushes them.
 */
namespace GalviNia.logger
{
	public interface ILoggerQueue
	{
		void writeln(LoggerEntry entry);

		void flush();
	}
}
