/*
 * A bounded key-value cache that evicts the entry whose key was least recently stored or read. A
 * linked list of keys mirrors the map's key set with the oldest key at the head. put and get move
 * a key to the tail, and put drops the head entry once the count passes maxSize. Every operation
 * locks the map, so the list and the map always change together.
 */
using System.Collections.Generic;
using System.Linq;
using GalviNia.utility;

namespace TorneLor.utility
{

	public class CacheMap<K, V>
	{
		private readonly HashMap<K, V> CACHE;
		private readonly LinkedList<K> FIFO_ORDER;

		/// <summary>
		/// Checked only after an insert, so the cache holds at most maxSize entries once put
		/// returns.
		/// </summary>
		private readonly int maxSize;

		public CacheMap(int maxSize)
		{
			CACHE = new HashMap<K, V>();
			FIFO_ORDER = new LinkedList<K>();
			this.maxSize = maxSize;
		}

		private void updateFifo(K key)
		{
			// LinkedList.Remove scans from the head, so moving a key costs time linear in the
			// cache size.
			FIFO_ORDER.Remove(key);
			FIFO_ORDER.AddLast(key);
		}

        public virtual int put(K key, V value)
        {
        	int count = 1;
        	lock(CACHE)
        	{
        		// A repeated key (two threads caching the same entry) replaces the value.
        		CACHE[key] = value;
        		updateFifo(key);
        		ensureMaxSize();
        	}
        	return count;
        }

        private void ensureMaxSize()
        {
        	// One eviction per put is enough because a put adds at most one new key.
        	if (CACHE.Count > maxSize)
        	{
        		K old = FIFO_ORDER.First.Value;
        		if (old != null)
        		{
        			FIFO_ORDER.RemoveFirst();
        			CACHE.Remove(old);
        		}
        	}
        }

        public virtual V get(K key)
        {
        	V value;
        	lock(CACHE)
        	{
				// A key that is not present takes HashMap's indexer behaviour, and it is not
				// added to the key set.
				value = CACHE[key];
				if (CACHE.ContainsKey(key))
				{
					updateFifo(key);
				}
        	}
        	return value;
        }

        public virtual V remove(K key)
        {
        	V value;
        	lock(CACHE)
        	{
				value = CACHE[key];
				CACHE.Remove(key);
				if (value != null)
				{
					FIFO_ORDER.Remove(key);
				}
        	}
        	return value;
        }

        public virtual ISet<K> keySet()
        {
        	ISet<K> set = new HashSet<K>();
        	lock(CACHE)
        	{
        		foreach (K key in CACHE.Keys.ToArray())
        		{
        			set.Add(key);
        		}
        	}
        	return set;
        }

        public virtual ICollection<V> values()
        {
        	ICollection<V> values = null;
        	lock(CACHE)
        	{
				values = CACHE.Values;
        	}
        	return values;
        }

        public virtual ISet<KeyValuePair<K, V>> entrySet()
        {
        	ISet<KeyValuePair<K, V>> set = new HashSet<KeyValuePair<K, V>>();
        	lock(CACHE)
        	{
				foreach (var pair in CACHE)
        		{
					set.Add(new KeyValuePair<K, V>(pair.Key, pair.Value));
        		}
        	}
        	return set;
        }
	}

}
