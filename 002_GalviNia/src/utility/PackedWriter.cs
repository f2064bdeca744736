/*
 * Writes a string in chunks of at most PACK_BYTES chars through hooks that subclasses supply.
 * execute calls start, then write once per chunk, then flush, and close only when the close flag
 * was given. Any exception ends the loop, sets Error, may be logged, and reaches except after a
 * flush attempt. Error is reset at the start of each execute, and a null text writes nothing.
 */
using System;
using TorneLor.utility;
using GalviNia.logger;

namespace GalviNia.utility
{
	public abstract class PackedWriter
	{
		public const int GC_PACK_LIMIT = 15;
		public const int PACK_BYTES = 1024;
		private readonly bool closeWhenDone;
		private readonly string text;
		private bool error;

		public PackedWriter(string text, bool close)
		{
			this.text = text;
			this.closeWhenDone = close;
		}

		public virtual bool Error => error;

		public virtual bool Close => closeWhenDone;

		public virtual void execute()
		{
			error = false;
			if (text == null)
			{
				return;
			}
			int length = text.Length;
			int offset = 0;
			int end = length;
			if (end > PACK_BYTES)
			{
				end = PACK_BYTES;
			}
			int count = 0;
			try
			{
				start();
				while (offset < length)
				{
					count ++;
					// Moves the cut back one char when it would split a surrogate pair. For
					// example, with 1025 chars and a high surrogate at index 1023, the chunks are
					// 1023 and 2 chars long. The end check leaves the last chunk alone, and the
					// length check prevents an empty chunk.
					if (end < length && end - offset > 1 && char.IsHighSurrogate(text[end - 1]))
					{
						end--;
					}
					string message = text.Substring(offset, (end) - (offset));
					write(message);
					offset = end;
					// The next end is measured from the adjusted end, so a shortened chunk shifts
					// every later boundary.
					end += PACK_BYTES;
					if (end > length)
					{
						end = length;
					}
				}
				flushException();
				closeException();
			} catch (Exception ex)
			{
				error = true;
				if (isLoggingException(ex))
				{
					LoggingException.exception(ex);
				}
				// On this path close is never called, even when the close flag was given.
				flushException();
				except(ex);
			}
			finally
			{
			}
		}

		private bool isLoggingException(Exception ex)
		{
			bool isLogging = !ExceptionUtility.isExceptionInstance(ex, typeof(Exception));
			if (!isLogging)
			{
				return isLogging;
			}
			isLogging = !ExceptionUtility.isExceptionInstance(ex, typeof(System.IO.IOException));
			if (isLogging)
			{
				return isLogging;
			}
			isLogging = !ExceptionUtility.matchErrors(ex, new string[] {"*write*error*"});
			if (isLogging)
			{
				return isLogging;
			}
			isLogging = !ExceptionUtility.matchStackTraceClasses(ex, new string[] {"com.sun.comm.Win32SerialPort"});
			return isLogging;
		}

		/// <summary>
		/// Close and flush failures set Error and go to except without propagating, so execute does
		/// not throw from them.
		/// </summary>
		private void closeException()
		{
			try
			{
				if (closeWhenDone)
				{
					this.close();
				}
			} catch (Exception ex)
			{
				error = true;
				except(ex);
			}
		}

		private void flushException()
		{
			try
			{
				this.flush();
			} catch (Exception ex)
			{
				error = true;
				except(ex);
			}
		}

		protected internal abstract void start();

		protected internal abstract void write(string message);

		protected internal abstract void flush();

		protected internal abstract void close();

		protected internal abstract void except(Exception ex);
	}
}
