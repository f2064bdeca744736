using System.Collections;
using System.Collections.Generic;

namespace GalviNia.utility
{
	/// <summary>
	/// Marker interface so that the helper extensions below apply only to dictionaries declared
	/// with this type.
	/// </summary>
	public interface HashMap<K, V> : IDictionary<K, V>
	{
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
