/*
 * Logger whose overridden output methods discard everything, for callers that need a Logger but no
 * output. Members it does not override keep the base Logger behaviour.
 */
using System;

namespace GalviNia.logger
{
	public class NullLogger : Logger
	{
		public NullLogger() : base(2, "NullLogger")
		{
		}

		public override void debug(string message, params object[] parameters)
		{
		}

		public override void debug(bool success, object phrase, params object[] parameters)
		{
		}

		public override void dummy(string message, params object[] parameters)
		{
		}

		public override void dump(string message)
		{
		}

		public override void error(string message, params object[] parameters)
		{
		}

		public override void exception(Exception ex)
		{
		}

		public override void flush()
		{
		}

		public override void info(string message, params object[] parameters)
		{
		}

		public override void info(bool success, object phrase, params object[] parameters)
		{
		}

		/// <summary>
		/// rethrowException logs nothing here but still rethrows the exception, so the caller's
		/// error flow is kept.
		/// </summary>
		public override void rethrowException(Exception ex)
		{
			// Wraps ex as the inner exception with the same message, so the original stack trace
			// stays reachable.
			throw new LoggerThrownException(ex.Message, ex);
		}
	}
}
