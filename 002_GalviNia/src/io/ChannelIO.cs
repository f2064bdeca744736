/*
 * Base for a byte channel: concrete transports supply the streams, the open state, the timeout and
 * a description. Reads go through the Data property over the cached input stream. Each take method
 * builds a new search object, which first drains fastTakeBuffer and then reads the channel.
 * fastTakeBuffer is a shared pushback queue guarded by its own lock flag. Writes go through put
 * and IOWriter, or through putByte/putBytes directly on the cached output. refreshStreams must run
 * once the channel is open; until then Data returns -1 and putByte fails.
 */
using TorneLor.utility;
using System;
using GalviNia.message.common;
using System.Collections.Generic;
using GalviNia.logger;
using GalviNia.service;

namespace GalviNia.io
{
	public abstract class ChannelIO : IDeviceCommunication, ILoggable
	{
		public abstract string Description {get;}
		public abstract bool Open {get;}
		public abstract int SoTimeout {get;set;}
		public abstract System.IO.Stream InputStream {get;}
		public abstract System.IO.Stream OutputStream {get;}

		/// <summary>
		/// Multiplier for the overall cap on a take: SearchTarget closes the channel once timeout
		/// times this value has elapsed, e.g. 2000 ms gives 10000 ms.
		/// </summary>
		internal const int MAX_TIMEOUT_REPLIES = 5;

		/// <summary>
		/// Static, so every channel, TakeBuffer and search shares one logger; each constructor call
		/// and each Logger setter call replaces it for all of them.
		/// </summary>
		internal static Logger logger;
		/// <summary>
		/// Static text of the most recent take, either partial or complete, as set by SearchTarget;
		/// all channels share it.
		/// </summary>
		internal static string lastTakeMessage;

        /// <summary>
        /// A byte queue read through a cursor: removeCodePointAt advances startIndex without
        /// removing anything, and flush later drops the consumed prefix. The locked flag is a
        /// cooperative claim, separate from the C# monitor. fastTake, clearFastTake and
        /// SearchTarget take this claim before they use the queue.
        /// </summary>
        public class TakeBuffer : ILoggable
        {
            private readonly ChannelIO channel;
            private readonly ChannelIO outerInstance;
            private System.Collections.Generic.List<byte> listBytes;
            private bool locked;
            /// <summary>
            /// Index of the next unread byte; bytes before it are consumed but stay in the list
            /// until flush or clear.
            /// </summary>
            private int startIndex;

            internal TakeBuffer(ChannelIO outerInstance, ChannelIO channel)
            {
                this.outerInstance = outerInstance;
                this.channel = channel;
                locked = false;
                clear();
            }

            public virtual bool Lock
            {
                get
                {
                    return locked;
                }
            }

            public virtual bool Unlock
            {
                get
                {
                    return !locked;
                }
            }

            public virtual bool Empty
            {
                get
                {
                    return listBytes.Count == 0;
                }
            }

            public Logger Logger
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
            /// Claims the buffer only if it is free and reports whether this call changed the flag,
            /// so false means someone else already holds it. The notify wakes one thread waiting in
            /// waitUnlock.
            /// </summary>
            public virtual bool @lock()
            {
                lock (this)
                {
                    bool flag = !locked;
                    if (flag)
                    {
                        locked = true;
                        MonitorUtility.notifyOneWaiting(this);
                    }
                    return flag;
                }
            }

            /// <summary>
            /// Returns true only if the flag was set, so a second unlock on an exit path is a no-op
            /// that returns false.
            /// </summary>
            public virtual bool unlock()
            {
                lock (this)
                {
                    bool flag = locked;
                    if (flag)
                    {
                        locked = false;
                        MonitorUtility.notifyOneWaiting(this);
                    }
                    return flag;
                }
            }

            public virtual void waitUnlock(int maxTime)
            {
                while (locked)
                {
                    MonitorUtility.waitNotify(this, maxTime);
                }
            }

            public virtual void clear()
            {
                if (listBytes != null)
                {
                    listBytes.Clear();
                }
                listBytes = new System.Collections.Generic.List<byte>();
                startIndex = 0;
            }

            /// <summary>
            /// One byte per char; Convert.ToByte throws OverflowException for any char above 255.
            /// </summary>
            public virtual ChannelIO.TakeBuffer append(string text)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    char value = text[i];
                    listBytes.Add(System.Convert.ToByte(value));
                }
                return this;
            }

            public virtual ChannelIO.TakeBuffer append(byte[] bytes)
            {
                listBytes.AddRange(bytes);
                return this;
            }

            /// <summary>
            /// Matches the result types of the searches: string and byte[] are appended, while null
            /// and every other type are ignored. SearchTarget uses this to push back a partial
            /// message after a timeout.
            /// </summary>
            public virtual ChannelIO.TakeBuffer append(object value)
            {
                if (value == null)
                {
                    return this;
                }
                if (value is string)
                {
                    append((string)value);
                }
                else
                {
                    if (value is byte[])
                    {
                        append((byte[])value);
                    }
                }
                return this;
            }

            public virtual ChannelIO.TakeBuffer appendCorePoint(int value)
            {
                listBytes.Add((byte)value);
                return this;
            }

            public virtual int size()
            {
                return listBytes.Count;
            }

            /// <summary>
            /// Returns the byte at the cursor as 0..255 and advances the cursor, or returns -1 when
            /// no unread byte remains.
            /// </summary>
            public virtual int removeCodePointAt()
            {
                int num = size();
                if (num <= 0)
                {
                    return -1;
                }
                if (startIndex >= num)
                {
                    return -1;
                }
                byte result = listBytes[startIndex];
                startIndex++;
                return result;
            }

            /// <summary>
            /// Cuts the consumed prefix. For example, with 5 bytes and startIndex 3, the 2 unread
            /// bytes become the whole list. startIndex returns to 0 even if the cut throws.
            /// </summary>
            public virtual void flush()
            {
                lock (this)
                {
                    Logger logger = Logger;
                    if (startIndex > 0)
                    {
                        try
                        {
                            if (startIndex >= size())
                            {
                                listBytes = new System.Collections.Generic.List<byte>();
                            }
                            else
                            {
                                listBytes = listBytes.GetRange(startIndex, listBytes.Count - startIndex);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            logger.exception(ex);
                        }
                        finally
                        {
                            startIndex = 0;
                        }
                    }
                }
            }

            /// <summary>
            /// Includes bytes already passed by the cursor; StringContainer turns each byte into
            /// the char with that code.
            /// </summary>
            public override string ToString()
            {
                StringContainer stringContainer = new StringContainer();
                System.Collections.Generic.IEnumerator<byte> enumerator = listBytes.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    byte current = enumerator.Current;
                    stringContainer.appendData((int)current);
                }
                return stringContainer.Result;
            }
        }

		/// <summary>
		/// Every value that Data reads from the stream is handed to this; the channel's listener
		/// methods register on it.
		/// </summary>
		private readonly DumpBuffer dumpBuffer;
		public readonly TakeBuffer fastTakeBuffer;

		private System.IO.Stream input;

	    internal System.IO.Stream output;
		public BridgeStatistics statistics;

		public ChannelIO(Logger logger)
		{
			fastTakeBuffer = new TakeBuffer(this, this);
			ChannelIO.logger = logger;
			output = null;
		    this.input = null;
			dumpBuffer = new DumpBuffer();
		}

	    public virtual bool TcpCommunication
	    {
	        get { return false; }
	    }

	    /// <summary>
	    /// Reads one byte under the current SoTimeout. It returns -1 when the channel is closed,
	    /// when input is unset, or when ReadByte gives -1 while hasTimeoutException() is false. A
	    /// -1 while hasTimeoutException() is true falls into the negative branch instead, which
	    /// closes the channel and reports through logger.throwArgumentException. Values that come
	    /// from ReadByte go to dumpBuffer before they are returned.
	    /// </summary>
	    internal int Data {

			get
			{
				if (!Open || input == null)
				{
					return -1;
				}
				int data = input.ReadByte();
				if (data == -1 && !hasTimeoutException())
				{
					data = -1;
				}
				else if (data < 0)
				{
					close();
					logger.throwArgumentException(string.Format("STREAM CLOSED DUE WRONG CHARACTER RECOGNIZED WITH VALUE {0}!", data), new object[] {data});
				}
				else if (data > 255)
				{
					logger.throwException(string.Format("WRONG CHARACTER RECOGNIZED WITH VALUE {0}!", data), new object[] {data});
				}
				dumpBuffer.dumpData(data);
				return data;
			}

		}

	    public virtual string LastTakeMessage { get; }

	    public abstract bool hasTimeoutException();
		

		/// <summary>
		/// Releases and empties fastTakeBuffer, logging an error if a holder was still active;
		/// exceptions are swallowed and the result is always true.
		/// </summary>
		public virtual bool close()
		{
			try
			{
				if (fastTakeBuffer.Lock)
				{
					logger.error("FORCEFULLY UNLOCKING FASTTAKEBUFFER DUE CLOSING CHANNEL!");
				}
				fastTakeBuffer.unlock();
				fastTakeBuffer.clear();
			}
			catch (Exception ex)
			{
			}
			return true;
		}

		public virtual string takeln(int timeout)
		{
			return new SearchlnCharTarget(this, input).takeln(timeout);
		}

		public virtual string takeTarget(char? startTarget, char? endTarget, int timeout)
		{
			return new SearchCharTarget(this, input).takeTarget(startTarget, endTarget, timeout);
		}

		public virtual byte[] takeBinaryTarget(byte startTarget, byte endTarget, int timeout)
		{
			return new SearchByteTarget(this, input).takeTarget(startTarget, endTarget, timeout);
		}

		public virtual string takeTarget(string startTarget, string endTarget, int timeout)
		{
			return new SearchStringTarget(this, input).takeTarget(startTarget, endTarget, timeout);
		}

		/// <summary>
		/// Returns false when closed. A null char? becomes an empty string through Nullable
		/// ToString, so that side adds nothing to the frame.
		/// </summary>
		public virtual bool putTarget(bool codePoint, char? startTarget, char? endTarget, string message, params object[] parameters)
		{
		    return Open && putTarget(codePoint, startTarget.ToString(), endTarget.ToString(), message, parameters);
		}

	    /// <summary>
	    /// The whole framed string, markers included, becomes the format passed to put.
	    /// </summary>
	    public virtual bool putTarget(bool codePoint, string startTarget, string endTarget, string message, params object[] parameters)
		{
			AStringBuilder sb = new AStringBuilder();
			sb.Append(startTarget);
			sb.Append(message);
			sb.Append(endTarget);
			return put(codePoint, sb.ToString(), parameters);
		}

        /// <summary>
        /// Returns false when the channel is closed. args are applied only when present, so text
        /// with no args is sent unchanged. Debug logging shows the text only below 51200 chars in
        /// code point mode, or below 1024 in text mode. Any exception leaves writer null, counts
        /// one channel exception and yields false; otherwise the result is the negation of
        /// writer.Error.
        /// </summary>
        public virtual bool put(bool codePoint, string format, params object[] args)
		{
			if (!Open)
			{
				return false;
			}

			string wrteText = format;
			if (args.Length > 0)
			{
				wrteText = GalviNia.utility.StringUtility.format(format, args);
			}

			IOWriter writer = null;

			try
			{
				if (ServiceContext.DebugMessage)
				{
					string textType = codePoint ? "CODEPOINT" : "TEXT";
					if (wrteText == null || (codePoint && wrteText.Length < 51200) || (!codePoint && wrteText.Length < 1024))
					{
						logger.debug("PUT \"{0}\" IN {1} MODE..", wrteText, textType);
					}
					else
					{
						logger.debug(string.Format("PUT TEXT OF {0} CHARACTERS IN {1} MODE. TEXT TOO LONG.. FIRMWARE?", wrteText.Length, textType), wrteText.Length, textType);
					}
				}

				writer = new IOWriter(this, wrteText, codePoint);
				writer.execute();

			}
			catch (Exception ex)
			{
			    writer = null;
			    if (statistics != null)
			    {
	                statistics.incChannelExceptions(1);
			    }
			    logger.exception(ex);
			}

			bool success = false;
			if (writer != null)
			{
				success = !writer.Error;
			}

			return success;
		}

		public virtual bool putln(bool codePoint, string format, params object[] args)
		{
			return put(codePoint, format + "\r\n", args);
		}

		public BridgeStatistics Statistics
		{
			get
			{
				return statistics;
			}
			set
			{
				this.statistics = value;
			}
		}

		/// <summary>
		/// Pulls whatever arrives within maxTime into fastTakeBuffer for a later take. The current
		/// SoTimeout is saved first and restored at the end. Reading stops at the first -1 from
		/// Data. Errors in the loop are swallowed, and finally releases the claim. Returns true
		/// when the buffer holds any bytes, including bytes left from earlier calls.
		/// </summary>
		public virtual bool fastTake(int maxTime)
		{
			int? SoaveSoTimeout = null;
			try
			{
				SoaveSoTimeout = SoTimeout;
				fastTakeBuffer.waitUnlock(maxTime);
				if (fastTakeBuffer.@lock())
				{
					try
					{
						bool end = false;
						while (!end)
						{
							SoTimeout = maxTime;
							int data = Data;
							if (data == -1)
							{
								end = true;
							}
							else
							{
								fastTakeBuffer.appendCorePoint(data);
							}
						}
					}
					catch (Exception ex)
					{
					}
					finally
					{
						fastTakeBuffer.unlock();
					}
				}
			}
			catch (Exception ex)
			{
				fastTakeBuffer.unlock();
			}

			try
			{
				if (SoaveSoTimeout != null)
				{
					SoTimeout = (int)SoaveSoTimeout;
				}
			}
			catch (Exception ex)
			{
			}

			return !fastTakeBuffer.Empty;
		}

		public virtual void addChannelIOListener(IChannelIOListener listener)
		{
			dumpBuffer.addChannelIOListener(listener);
		}

		public virtual void removeChannelIOListener(IChannelIOListener listener)
		{
			dumpBuffer.removeChannelIOListener(listener);
		}

		public virtual void removeChannelIOListeners()
		{
			dumpBuffer.removeChannelIOListeners();
		}

		public Logger Logger
		{
			get
			{
				return logger;
			}
			set
			{
				ChannelIO.logger = value;
			}
		}


		/// <summary>
		/// While open, caches the transport's streams. When not open, it disposes and nulls them,
		/// ignoring dispose errors.
		/// </summary>
		protected internal virtual void refreshStreams()
		{
			if (Open)
			{
				try
				{
					input = InputStream;
					output = OutputStream;
				}
				catch (Exception ex)
				{
				}
			}
			else
			{
				if (input != null)
				{
					try
					{
						input.Dispose();
					}
					catch (Exception ex)
					{
					}
					input = null;
				}
				if (output != null)
				{
					try
					{
						output.Dispose();
					}
					catch (Exception ex)
					{
					}
					output = null;
				}
			}
		}

		/// <summary>
		/// Writes the low 8 bits to the cached output. Any exception, including one from a null
		/// output, gives false without logging.
		/// </summary>
		public virtual bool putByte(int data)
		{
			bool success = false;
			try
			{
				output.WriteByte((byte)data);
				success = true;
			}
			catch (Exception ex)
			{
			}
			return success;
		}

		/// <summary>
		/// Logs a hex dump of the whole array, then writes it in one call. A failure is logged and
		/// returns false.
		/// </summary>
		public virtual bool putBytes(byte[] data)
		{
			bool success = false;
			try
			{
				string hexData = StringUtility.formatHexByteArray(data, "", true);
				logger.debug(string.Format("PUT BYTES DUMP {0}", hexData), new object[] {});
				output.Write(data, 0, data.Length);
				success = true;
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.error("ERROR ON PUT BYTES DUE PREVIOUS EXCEPTION");
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Argument checks follow the usual stream read contract. The method blocks for the first
		/// byte and returns -1 if the stream has ended. After that it copies until it has len bytes
		/// or reaches end of stream; an IOException at that point returns the count so far.
		/// Example: len 4 with 2 bytes before end of stream returns 2.
		/// </summary>
		public virtual int read(sbyte[]b, int off, int len)
		{
			if (b == null)
			{
				throw new System.NullReferenceException();
			}
			else if ((off < 0) || (len < 0) || (len > b.Length - off))
			{
				throw new System.IndexOutOfRangeException();
			}
			else if (len == 0)
			{
				return 0;
			}

			int i = input.ReadByte();
			if (i == -1)
			{
				return -1;
			}
			b[off] = (sbyte)i;
			int cnt = 1;
			try
			{
				while (cnt < len)
				{
					i = input.ReadByte();
					if (i == -1)
					{
						break;
					}
					b[off + cnt] = (sbyte)i;
					cnt++;
				}
			}
			catch (System.IO.IOException)
			{
			}
			return cnt;
		}

		public virtual int takeBytes(sbyte[]b, int timeout)
		{
			return takeBytes(b, 0, b.Length, timeout);
		}

		/// <summary>
		/// A single Read under the given timeout, so it may return fewer than len bytes. The
		/// sbyte[] reaches Read as byte[] through an object cast, which the runtime allows for
		/// same-size integer arrays. Any exception yields -1, and exceptions other than a timeout
		/// also count as channel exceptions. SoTimeout is reset to 0 afterwards while the channel
		/// is open.
		/// </summary>
		public virtual int takeBytes(sbyte[]b, int off, int len, int timeout)
		{
			long startTime = DateTimeHelperClass.CurrentUnixTimeMillis();
			int result = -1;

			try
			{
				SoTimeout = timeout;
				result = input.Read((byte[])(object)b, off, len);
			}
			catch (System.TimeoutException ste1)
			{
				if (ServiceContext.DebugTimeout)
				{
					long elapsed = DateTimeHelperClass.CurrentUnixTimeMillis() - startTime;
					logger.error(string.Format("SOCKET TIMEOUT OF {0} MILLISECONDS ON {1} MILLISECONDS OCCURS WITH DATA", timeout, elapsed), timeout, elapsed);
				}
				result = -1;
			}
			catch (Exception cce1)
			{
				result = -1;
				if (Open)
				{
					logger.error("EXCEPTION \"%s\" WITH MESSAGE \"%s\" ON %d MILLISECONDS OCCURS DURING RECEIVING DATA \"%s\"", cce1.GetType().Name, cce1.Message, DateTimeHelperClass.CurrentUnixTimeMillis() - startTime, StringUtility.formatHexByteArray(b, "", true));
				}
				else
				{
					long elapsed = DateTimeHelperClass.CurrentUnixTimeMillis() - startTime;
					string text = StringUtility.formatHexByteArray(b, "", true);
					logger.error(string.Format("CHANNEL ALREADY CLOSED DURING RECEIVING DATA \"{0}\" ON {1} ", text, elapsed) + "MILLISECONDS OCCURS", text, elapsed);
				}

				if (statistics != null)
				{
					statistics.incChannelExceptions(1);
				}
			}
			finally
			{
				try
				{
					if (Open)
					{
						SoTimeout = 0;
					}
				}
				catch (Exception te2)
				{
					logger.exception(te2);
					if (statistics != null)
					{
						statistics.incChannelExceptions(1);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Next byte as 0..255, served from fastTakeBuffer before the channel is read, or -1 on
		/// timeout or failure.
		/// </summary>
		public virtual int takeByte(int timeout)
		{
			return new TakeData(this, input).getData(timeout);
		}

		/// <summary>
		/// Forces any holder off, then claims, snapshots and empties the buffer. Returns the
		/// discarded bytes as text, or null if another thread claims the buffer between the unlock
		/// and the lock.
		/// </summary>
		public virtual string clearFastTake()
	    {
	        string allreadyTake = null;
	        fastTakeBuffer.unlock();
	        if (fastTakeBuffer.@lock())
	        {
	            allreadyTake = fastTakeBuffer.ToString();
	            fastTakeBuffer.clear();
	            fastTakeBuffer.unlock();
	        }
	        return allreadyTake;
	    }
	}
}
