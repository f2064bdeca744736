using System.Collections.Generic;

namespace TorneLor.utility
{
	/// <summary>
	/// Java-style sorted map: keys in order, reading a missing key gives the default value (null)
	/// instead of throwing.
	/// </summary>
	public class SortedMap<K, V> : SortedDictionary<K, V>, IMap<K, V>
	{
		public SortedMap()
		{
		}

		public SortedMap(IComparer<K> comparer) : base(comparer)
		{
		}

		public new V this[K key]
		{
			get { V value; TryGetValue(key, out value); return value; }
			set { base[key] = value; }
		}

		V IDictionary<K, V>.this[K key]
		{
			get { return this[key]; }
			set { this[key] = value; }
		}

		public void Add(KeyValuePair<K, V> entry)
		{
			Add(entry.Key, entry.Value);
		}

		public bool Empty { get { return Count == 0; } }
	}
}
