/*
 * Buffers log entries in memory and writes them to a database in batches, once a minute from a
 * Xamarin.Forms timer and whenever Flush is called. close only marks the listener as closed; the
 * next timer tick still stores what is queued and then stops the timer.
 */
using FidoUniversal.db;
using FidoUniversal.domain;
using GalviNia.logger;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace FidoUniversal.core
{
	public class FidoDBLoggerListener : ILoggerListener
	{
		private DatabaseManager db;
		private Queue<LoggerEntry> internalQueue;
		private bool open;

		public FidoDBLoggerListener(int? listenerID, DatabaseManager databaseManager)
		{
			ListenerID = listenerID;
			open = true;
			db = databaseManager;
			internalQueue = new Queue<LoggerEntry>();
			Device.StartTimer(new TimeSpan(0, 1, 0), StoreLog);
		}

		public int? ListenerID { get; }
		public int CategoryMask { get; set; }
		public bool Open
		{
			get
			{
				return open;
			}
		}

		public bool close()
		{
			open = false;
			return true;
		}

		public void incErrors()
		{
		}

		public bool write(LoggerEntry entry)
		{
			// Entries lacking a category or a source are dropped but still reported as handled.
			if (entry.CategoryID == null || entry.SourceID == null)
			{
				return true;
			}
			// Keeps an entry only when its category shares a bit with the mask: mask 6 accepts
			// category 4 but drops category 1.
			if ((CategoryMask & entry.CategoryID ?? 0) == 0)
			{
				return true;
			}
			lock (internalQueue)
			{
				internalQueue.Enqueue(entry);
			}
			return true;
		}

		public void Flush()
		{
			StoreLog();
		}

		private Log convertLog(LoggerEntry entry)
		{
			return new Log() { DateTime = entry.Date, LogLevel = entry.CategoryID, LogData = entry.Message, ThreadID = entry.InstanceID, LogCode = entry.SourceID };
		}

		private bool StoreLog()
		{
			List<Log> logs = null;
			// The queue is converted and cleared under the lock, and the database write happens
			// after it, so writers are not blocked while logs are stored.
			lock (internalQueue)
			{
				if (internalQueue.Count > 0)
				{
					logs = new List<Log>(internalQueue.Count);
					foreach (LoggerEntry entry in internalQueue)
					{
						Log log = convertLog(entry);
						if (log != null)
						{
							logs.Add(log);
						}
					}
					internalQueue.Clear();
				}
			}
			if (logs != null)
			{
				db.storeLogs(logs);
			}
			// Device.StartTimer repeats while this returns true, so the timer stops at the first
			// tick after close.
			return open;
		}
	}
}
