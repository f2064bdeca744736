/*
 * Implements the logger listener callbacks by printing one prefixed console line per event through
 * ConsoleWriter.
 */
using GalviNia.account;
using GalviNia.message.tcp;
using GalviNia.utility;
using TorneLor.utility;

namespace GalviNia.action.application
{
	public class ConsoleLoggerListener : IApplicationLoggerListener
	{
		public virtual void onConnectionFailure(string hostname, int port)
		{
			write("CONNECTION FAILURE AT {0}:{1}", hostname, port);
		}

		public virtual void onConnectionSuccess(string hostname, int port, LoggerAccount account)
		{
			write("CONNECTION SUCCESS AT {0}:{1}", hostname, port);
		}

		public virtual void onException(string cause)
		{
			write("EXCEPTION DURING PROCESS DUE CAUSE \"{0}\"!", cause);
		}

		/// <summary>
		/// The log text is passed as the pattern with no parameters, so write prints it without
		/// formatting and braces inside it need no escaping.
		/// </summary>
		public virtual void onDataArrives(TcpHeader header, TcpLogging message)
		{
			write(message.LogAsText);
		}

		public virtual void onLoggingMessageFailure(TcpHeader request)
		{
			write("UNABLE TO SEND \"{0}\" LOGGING MESSAGE..", request);
		}

		public virtual void onLoggingMessageSuccess(TcpHeader request, TcpHeader response)
		{
			write("LOGGING MESSAGE CORRECTLY RECEIVED..");
		}

		/// <summary>
		/// string.Format runs only when parameters are supplied; otherwise the pattern is printed
		/// as it is. Either way the text is prefixed with "LISTENER&gt; ".
		/// </summary>
		private void write(string pattern, params object[] parameters)
		{
			string message = pattern;
			if (parameters != null && parameters.Length > 0)
			{
				message = string.Format(pattern, parameters);
			}
			AStringBuilder builder = new AStringBuilder();
			builder.Append("LISTENER> ");
			builder.Append(message);
			new ConsoleWriter(builder.ToString()).execute();
		}
	}

}
