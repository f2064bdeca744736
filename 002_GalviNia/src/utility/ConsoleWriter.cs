using System;

namespace GalviNia.utility
{
	/// <summary>
	/// Writes one log message as a whole line on the console's error stream (as a Java console
	/// log handler does), so the standard output stays free for a program's own data; concurrent
	/// writers never mix their lines.
	/// </summary>
	public class ConsoleWriter : ICommand
	{
		private static readonly object LOCK = new object();

		private readonly string message;

		public ConsoleWriter(string message)
		{
			this.message = message;
		}

		public virtual void execute()
		{
			lock (LOCK)
			{
				Console.Error.WriteLine(message);
				Console.Error.Flush();
			}
		}
	}
}
