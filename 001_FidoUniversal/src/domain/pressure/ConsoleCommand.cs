/*
 * Holds a command string and a timeout, both set by the constructor and replaceable through
 * properties.
 */
namespace FidoUniversal.domain.pressure
{
	public class ConsoleCommand
	{
		private string command;
		private int timeout;

		public ConsoleCommand (string command, int timeout)
		{
			this.command = command;
			this.timeout = timeout;
		}

		public virtual string Command {
			set {
				this.command = value;
			}
			get {
				return command;
			}
		}

		public virtual int Timeout {
			set {
				this.timeout = value;
			}
			get {
				return timeout;
			}
		}
	}
}
