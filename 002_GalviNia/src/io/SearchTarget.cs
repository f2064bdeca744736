/*
 * Template for reading a framed message. takeTarget drives the loop, and subclasses supply the
 * container type, the match test and how the container restarts on a start marker. Bytes come
 * first from channel.fastTakeBuffer, which is claimed for the whole take, and then from
 * channel.Data under the given timeout. The result includes both markers. A start marker seen
 * while waiting for the end discards everything before it. On exit, the consumed prefix is
 * flushed, the claim released and lastTakeMessage set.
 */
using System.IO;
using TorneLor.utility;
using GalviNia.logger;
using GalviNia.service;

namespace GalviNia.io
{
	internal abstract class SearchTarget<T1, T> : ILoggable
	{
		private readonly ChannelIO channel;
		private Stream input;

		protected internal abstract void startLooping(T1 target);
		protected internal abstract void endLooping(DataContainer<T> buffer);
		protected internal abstract void changeTarget(T1 target);
		protected internal abstract bool isTarget(DataContainer<T> buffer, int data, T1 target);
		protected internal abstract DataContainer<T> initContainer(DataContainer<T> container, T1 target);
		protected internal abstract string toResultString(T result);

		protected SearchTarget(ChannelIO channel, Stream input)
		{
			this.channel = channel;
			this.input = input;
		}

		public virtual Logger Logger
		{
			get
			{
				return channel.Logger;
			}
			set
			{
				channel.Logger = value;
			}
		}

		/// <summary>
		/// Example with '&lt;' and '&gt;': for input x&lt;ab&lt;cd&gt;, the buffer becomes "&lt;"
		/// at the first '&lt;', restarts at the second '&lt;', and the take returns "&lt;cd&gt;".
		/// Returns default(T) when the channel is closed, the read times out, the overall cap
		/// passes or an exception occurs.
		/// </summary>
		public virtual T takeTarget(T1 startTarget, T1 endTarget, int timeout)
		{
			long startTime = DateTimeHelperClass.CurrentUnixTimeMillis();
			ChannelIO.lastTakeMessage = null;
			if (channel == null || !channel.Open)
			{
				ChannelIO.logger.error("TAKE RESULT=\"NULL\" DUE CHANNEL IS ALREADY CLOSED!");
				return default(T);
			}

			// Overall cap of timeout times 5, e.g. 1000 gives 5000 ms; a timeout of 0 or less
			// disables the cap.
			int msMaxTime = timeout * ChannelIO.MAX_TIMEOUT_REPLIES;
			var result = default(T);
			// Starts empty, because initContainer seeds the start marker only when given an
			// existing container.
			DataContainer<T> buffer = initContainer(null, startTarget);
			Logger logger = Logger;

			try
			{
				// Failing to claim the buffer is reported through logger.throwException and, when
				// that throws, handled by the catch blocks below.
				channel.fastTakeBuffer.waitUnlock(timeout);
				if (!channel.fastTakeBuffer.@lock())
				{
					logger.throwException(string.Format("TIMEOUT {0} EXCEEDED WAITING FASTTAKEBUFFER!", timeout), new object[] {timeout});
				}

				T1 currentTarget = startTarget;
				// With no start marker the search waits only for the end marker, as takeln does.
				if (startTarget == null)
				{
					currentTarget = endTarget;
				}

				bool firstRead = true;
				startLooping(currentTarget);
				bool end = false;
				do
				{
					// Pending pushback bytes are used before the channel is read; SoTimeout is set
					// only before the first real read.
					int data = channel.fastTakeBuffer.removeCodePointAt();
					if (data == -1)
					{
						if (firstRead)
						{
							channel.SoTimeout = timeout;
							firstRead = false;
						}

						data = channel.Data;
						// A -1 ends the take with end still false, so the result is default(T).
						if (data == -1)
						{
							if (ServiceContext.DebugTimeout)
							{
								long elapsed = DateTimeHelperClass.CurrentUnixTimeMillis() - startTime;
								logger.error(string.Format("CHANNEL TIMEOUT OF {0} MILLISECONDS ON {1} MILLISECONDS OCCURS.", timeout, elapsed), timeout, elapsed);
							}
							channel.fastTakeBuffer.unlock();
							break;
						}
					}

					if (channel.Statistics != null)
					{
						channel.Statistics.incByteRx(1);
					}

					buffer.appendData(data);
					// A match either finishes the take (it was the end marker) or switches to the
					// end marker and reseeds the buffer with just the start marker. A start marker
					// seen while waiting for the end restarts the frame in the same way.
					if (isTarget(buffer, data, currentTarget))
					{
						end = object.Equals(currentTarget, endTarget);
						if (!end)
						{
							currentTarget = endTarget;
							buffer = initContainer(buffer, startTarget);
							changeTarget(currentTarget);
						}
					}
					else if (startTarget != null && isTarget(buffer, data, startTarget))
					{
						currentTarget = endTarget;
						buffer = initContainer(buffer, startTarget);
						changeTarget(currentTarget);
					}

					// Checked after every byte, so a steady stream without an end marker still
					// stops; the channel is closed, not just the take.
					if (!end && msMaxTime > 0 && DateTimeHelperClass.CurrentUnixTimeMillis() - startTime > msMaxTime)
					{
						logger.error(string.Format("CLOSING CHANNEL DUE DUE MAXTIME OF {0} MILLISECONDS EXCEED WITH DATA \"{1}\".", msMaxTime, buffer), msMaxTime, buffer);
						channel.fastTakeBuffer.unlock();
						channel.close();
						break;
					}
				} while (!end);

				if (end)
				{
					endLooping(buffer);
					result = buffer.Result;
				}
				else
				{
					result = default(T);
				}
			}
			catch (System.TimeoutException ex)
			{
				if (ServiceContext.DebugTimeout)
				{
					long elapsed = DateTimeHelperClass.CurrentUnixTimeMillis() - startTime;
					logger.error(string.Format("SOCKET TIMEOUT OF {0} MILLISECONDS ON {1} MILLISECONDS OCCURS WITH DATA \"{2}\"", timeout, elapsed, buffer), timeout, elapsed, buffer);
				}
				ChannelIO.lastTakeMessage = buffer.ToString();
				result = default(T);
				if (channel.TcpCommunication && buffer != null && buffer.Length > 0)
				{
					logger.debug("PUT PARTIAL MESSAGE IN BUFFER");
					channel.fastTakeBuffer.append(buffer.Result);
				}
				channel.fastTakeBuffer.unlock();
			}
			catch (System.Exception ex)
			{
				result = default(T);
				ChannelIO.lastTakeMessage = buffer.ToString();
				if (channel != null && channel.Open)
				{
					long elapsed = DateTimeHelperClass.CurrentUnixTimeMillis() - startTime;
					logger.error(string.Format("EXCEPTION \"{0}\" WITH MESSAGE \"{1}\" DURING RECEIVING DATA \"{2}\" ", ex.GetType().Name, ex.Message, buffer) + string.Format("ON {0} MILLISECONDS OCCURS", elapsed), ex.GetType().Name, ex.Message, buffer, elapsed);
				}
				else
				{
					long elapsed = DateTimeHelperClass.CurrentUnixTimeMillis() - startTime;
					logger.error(string.Format("CHANNEL ALREADY CLOSED DURING RECEIVING DATA \"{0}\" ON {1} MILLISECONDS OCCURS", buffer, elapsed), buffer, elapsed);
				}
			    if (channel.Statistics != null)
			    {
			        channel.Statistics.incChannelExceptions(1);
			    }
			}
			finally
			{
			    // The flush runs before the claim is released. This unlock may repeat an earlier
			    // one, which just returns false.
			    channel.fastTakeBuffer.flush();
				channel.fastTakeBuffer.unlock();
			}

			try
			{
				if (channel != null && channel.Open)
				{
					channel.SoTimeout = -1;
				}
			}
			catch (System.Exception ex)
			{
				logger.exception(ex);
				if (channel.statistics != null)
				{
					channel.statistics.incChannelExceptions(1);
				}
			}

			if (ServiceContext.DebugMessage)
			{
				// The full result is logged only when it is null or the buffer is under 51200
				// chars.
				if (result == null || buffer.Length < 51200)
				{
					logger.debug("TAKE RESULT=\"{0}\".", toResultString(result));
				}
				else
				{
					logger.debug(string.Format("TAKE RESULT OF {0} CHARACTERS. TEXT TOO LONG.. FIRMWARE?", buffer.Length), buffer.Length);
				}
			}

			// Reports a completed take slower than ServiceContext.LogTimeoutExceeded ms, when that
			// setting is positive.
			if (result != null && ServiceContext.LogTimeoutExceeded > 0 && DateTimeHelperClass.CurrentUnixTimeMillis() - startTime > ServiceContext.LogTimeoutExceeded)
			{
				long elapsed = DateTimeHelperClass.CurrentUnixTimeMillis() - startTime;
				logger.debug(string.Format("DEBUG TIMEOUT EXCEEDED ON {0} MILLISECONDS OCCURS", elapsed), elapsed);
			}

			// Keeps text set by the catch blocks; otherwise records the final buffer, matched or
			// not.
			if (ChannelIO.lastTakeMessage == null)
			{
				ChannelIO.lastTakeMessage = buffer.ToString();
			}

			return result;
		}
	}
}
