/*
 * Wraps a caught exception with a message and keeps the cause's runtime type, so callers can test
 * for that exact type and print both.
 */
using TorneLor.utility;
using System;

namespace GalviNia.logger {

	public class LoggerThrownException : Exception {
		private readonly Type exceptionClass;

		public LoggerThrownException(string message, Exception cause) : base(message, cause) {
			// The cause must not be null, because GetType is called on it.
			this.exceptionClass = cause.GetType();
		}

		public virtual bool hasException(Type exceptionClass) {
			// This is exact type equality, so a subclass of the given type returns false.
			return this.exceptionClass == exceptionClass;
		}

		public override string ToString() {
			AStringBuilder builder = new AStringBuilder();
			builder.Append("EXCEPTION \"").Append(exceptionClass.Name);
			builder.Append("\" CAUSED BY \"").Append(Message).Append("\"..");
			return builder.ToString();
		}
	}

}
