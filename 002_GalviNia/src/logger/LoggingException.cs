using TorneLor.io;
using System;

namespace GalviNia.logger {


//
// The literal logging exception instance.
//
	public class LoggingException {
		/// <summary>
		/// The logger.
		/// </summary>
		private static readonly Logger logger = new Logger(1, "Exception");

		/// <summary>
		/// Static helpers only; no instances are created.
		/// </summary>
		private LoggingException() {
		}

		//
		// Logs an exception.
		//
		//@param ex the exception
		public static void exception(Exception ex) {
			// Guards the call during static initialization, when the logger field may not yet be
			// assigned.
			if (logger == null) {
				return;
			}
			logger.exception(ex);
		}

		//
		// Logs an exception format.
		//
		//@param format the exception format
		//@param parameters the exception parameters
		public static void exception(string format, params object[] parameters) {
			if (logger == null) {
				return;
			}
			logger.error(format, parameters);
		}

		//
		// Logs an exception format.
		//
		//@param ex the exception
		//@param format the exception format
		//@param parameters the exception parameters
		public static void exception(Exception ex, string format, params object[] parameters) {
			if (logger == null) {
				return;
			}
			// The formatted message is logged before the exception itself.
			logger.error(format, parameters);
			logger.exception(ex);
		}

		//
		// Logs and throws an exception.
		//
		//@param format the exception format
		//@param parameters the exception parameters
		public static void throwException(object format, params object[] parameters) {
			// When the logger is not available nothing is thrown and the call returns normally.
			if (logger == null) {
				return;
			}
			logger.throwException(format, parameters);
		}

		//
		// Logs and throws an argument exception.
		//
		//@param format the exception format
		//@param parameters the exception parameters
		public static void throwArgumentException(object format, params object[] parameters) {
			if (logger == null) {
				return;
			}
			logger.throwArgumentException(format, parameters);
		}
	}

}
