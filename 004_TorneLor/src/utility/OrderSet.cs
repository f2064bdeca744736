using System.Collections.Generic;

namespace TorneLor.utility
{
	/// <summary>
	/// Sorted set with the Java-style add and addAll.
	/// </summary>
	public class OrderSet<T> : SortedSet<T>
	{
		public OrderSet()
		{
		}

		public OrderSet(IComparer<T> comparer) : base(comparer)
		{
		}

		public virtual bool add(T item)
		{
			return Add(item);
		}

		public virtual bool addAll(IEnumerable<T> items)
		{
			bool changed = false;
			foreach (T item in items)
			{
				changed |= Add(item);
			}
			return changed;
		}
	}
}
