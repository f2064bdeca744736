using System.Collections;
using System.Collections.Generic;

namespace TorneLor.utility
{
	/// <summary>
	/// Marker interface so that the helper extensions below apply only to dictionaries declared
	/// with this type.
	/// </summary>
	public interface IMap<K, V> : IDictionary<K, V>
	{
	}
}

namespace GalviNia.utility
{
	/// <summary>
	/// Java-style hash map: reading a missing key gives the default value (null) instead of throwing.
	/// </summary>
	public class HashMap<K, V> : Dictionary<K, V>, TorneLor.utility.IMap<K, V>
	{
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

namespace TorneLor.utils
{
	internal static class HashMapHelperClass
	{
		/// <summary>
		/// Implements the Java functionality SetOfKeyValuePairs
		/// </summary>
		internal static HashSet<KeyValuePair<TKey, TValue>> SetOfKeyValuePairs<TKey, TValue>(this GalviNia.utility.HashMap<TKey,TValue> dictionary)
		{
			HashSet<KeyValuePair<TKey, TValue>> keyValuePairs = new HashSet<KeyValuePair<TKey, TValue>>();
			foreach (KeyValuePair<TKey, TValue> key_value_pair in dictionary)
			{
				keyValuePairs.Add(key_value_pair);
			}
			return keyValuePairs;
		}

		/// <summary>
		/// Replaces Java syntax hashMap.get(key) with 
		/// instance.GetValueOrNull(key), returns the default value when the key is missing
		/// </summary>
		internal static TValue GetValueOrNull<TKey, TValue>(this GalviNia.utility.HashMap<TKey,TValue> dictionary, TKey key)
		{
			// A missing key gives default(TValue), which is null for reference types.
			TValue value;
			dictionary.TryGetValue(key, out value);
			return value;
		}
	}
}
