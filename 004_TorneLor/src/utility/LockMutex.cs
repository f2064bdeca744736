namespace TorneLor.utility
{
	/// <summary>
	/// Cooperative lock flag, separate from the monitor; lock() and unlock() return false when the
	/// flag was already in the requested state, and waiters are woken on each change.
	/// </summary>
	public class LockMutex
	{
		private bool locked;

		public virtual bool Lock
		{
			get { return locked; }
		}

		public virtual bool Unlock
		{
			get { return !locked; }
		}

		public virtual bool @lock()
		{
			return set(true);
		}

		public virtual bool unlock()
		{
			return set(false);
		}

		private bool set(bool value)
		{
			lock (this)
			{
				bool flag = locked != value;
				if (flag)
				{
					locked = value;
					MonitorUtility.notifyAllWaiting(this);
				}
				return flag;
			}
		}

		/// <summary>
		/// Waits while locked; each wait is bounded by maxTime (none when negative).
		/// </summary>
		public virtual void waitUnlock(int maxTime)
		{
			lock (this)
			{
				while (locked)
				{
					MonitorUtility.waitNotify(this, maxTime);
				}
			}
		}

		public virtual void waitUnlock()
		{
			waitUnlock(-1);
		}
	}
}
