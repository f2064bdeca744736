/*
 * Pairs a FIFO queue with a counter that threads can wait on. put and take use no lock. incValue,
 * decValue and waitZero lock the instance and wake one waiter after each change, so waitZero
 * blocks until the counter is back to zero.
 */
using System;
using System.Collections.Generic;
using GalviNia.logger;
using TorneLor.utility;

namespace GalviNia.utility
{
	public class SemaphoreQueue<T>
	{
		private readonly Queue<T> queue;
		private int value;

		public SemaphoreQueue()
		{
			value = 0;
			queue = new Queue<T>();
		}

		public virtual void put(T element)
		{
			try
			{
				queue.Enqueue(element);
			} catch (Exception ex)
			{
				LoggingException.exception(ex);
			}
		}

		/// <summary>
		/// Dequeue removes and returns the head; an empty queue
		/// logs and returns default(T).
		/// </summary>
		public virtual T take()
		{
			T e = default(T);
			try
			{
				e = queue.Dequeue();
			} catch (Exception ex)
			{
				LoggingException.exception(ex);
				e = default(T);
			}
			return e;
		}

		public virtual void incValue(int amount)
		{
			lock (this)
			{
				value += amount;
				MonitorUtility.notifyOneWaiting(this);
			}
		}

		public virtual void decValue()
		{
			lock (this)
			{
				// At zero, decValue leaves the counter at zero but still sends a notification.
				if (value > 0)
				{
					value--;
				}
				MonitorUtility.notifyOneWaiting(this);
			}
		}

		public virtual void waitZero()
		{
			lock (this)
			{
				while (value != 0)
				{
					MonitorUtility.waitNotify(this, -1);
				}
				// Each change wakes only one waiter, so passing the notification on lets another
				// waitZero caller see the zero.
				MonitorUtility.notifyOneWaiting(this);
			}
		}
	}
}
