using System;
using System.Threading;
using System.Threading.Tasks;

namespace TorneLor.utility
{
	/// <summary>
	/// Java-style monitor calls (wait, notify, sleep) and synchronous waits on tasks.
	/// </summary>
	public static class MonitorUtility
	{
		/// <summary>
		/// Waits on the object's monitor until notified, or for at most maxMillis when it is not
		/// negative.
		/// </summary>
		public static bool waitNotify(object monitor, int maxMillis)
		{
			lock (monitor)
			{
				return Monitor.Wait(monitor, maxMillis < 0 ? Timeout.Infinite : maxMillis);
			}
		}

		public static bool waitNotify(object monitor)
		{
			return waitNotify(monitor, -1);
		}

		public static void notifyOneWaiting(object monitor)
		{
			lock (monitor)
			{
				Monitor.Pulse(monitor);
			}
		}

		public static void notifyAllWaiting(object monitor)
		{
			lock (monitor)
			{
				Monitor.PulseAll(monitor);
			}
		}

		public static void sleeping(long millis)
		{
			if (millis > 0)
			{
				Thread.Sleep(TimeSpan.FromMilliseconds(millis));
			}
		}

		/// <summary>
		/// Waits for the task; true once it ran to completion. A failed task throws its error.
		/// </summary>
		public static bool doSync(Task task)
		{
			task.Wait();
			return task.Status == TaskStatus.RanToCompletion;
		}

		public static T doSync<T>(Task<T> task)
		{
			return task.Result;
		}
	}
}
