/*
 * Static helpers that index, group, copy and convert sequences. getHashMap, getListHashMap and the
 * two-type convertList return new collections and treat a null source as empty. getFirstOrDefault
 * and the addRange overloads that take an IEnumerable expect a non-null sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalviNia.utility;

namespace TorneLor.utility
{

	public static class CollectionUtility
	{
		public static HashMap<TKey, TValue> getHashMap<TKey, TValue>(this IEnumerable<TValue> source, Func<TValue, TKey> keySelector)
		{
			HashMap<TKey, TValue> map = new HashMap<TKey, TValue>();
			if (source != null)
			{
				foreach (TValue o in source)
				{
					// Elements whose key is null are left out, and a later element replaces an
					// earlier one with the same key, so keys a, b, a keep the third element under
					// a.
					TKey key = keySelector(o);
					if (key != null)
					{
						map[key] = o;
					}
				}
			}
			return map;
		}

		public static HashMap<TKey, List<TValue>> getListHashMap<TKey, TValue>(IEnumerable<TValue> source, Func<TValue, TKey> keySelector)
		{
			HashMap<TKey, List<TValue>> map = new HashMap<TKey, List<TValue>>();
			if (source != null)
			{
				foreach (TValue o in source)
				{
					// Elements keep their source order inside each key's list, and a key gets a
					// list only when its first element arrives.
					TKey key = keySelector(o);
					if (key != null)
					{
						List<TValue> list = null;
						if (!map.ContainsKey(key))
						{
							list = new List<TValue>(4);
							map[key] = list;
						}
						else
						{
							list = map[key];
						}
						list.Add(o);
					}
				}
			}
			return map;
		}

		public static TValue getFirstOrDefault<TValue>(IEnumerable<TValue> enumerable)
		{
			TValue o = default (TValue);
			using (IEnumerator<TValue> i = enumerable.GetEnumerator())
			{
				if (i.MoveNext())
				{
					o = i.Current;
				}
			}
			return o;
		}

		public static void addRange(IList list, IEnumerable enumerable)
		{
			foreach (Object o in enumerable)
			{
				list.Add(o);
			}
		}

		public static void addRange<E>(ICollection<E> list, IEnumerable<E> enumerable)
		{
			foreach (E o in enumerable)
			{
				list.Add(o);
			}
		}

		public static void addRange<E>(IList<E> list, params E[] elements)
		{
			if ((elements != null) && (elements.Length != 0))
			{
				foreach (E e in elements)
				{
					list.Add(e);
				}
			}
		}

		/// <summary>
		/// Copia lista do tipo IList pra um tipo generico IList.
		/// </summary>
		public static IList<E> convertList<E>(IList listValue)
		{
			if (listValue == null)
			{
				return null;
			}
			IList<E> output = new List<E>(listValue.Count);
			foreach (object value in listValue)
			{
				// Each element is cast to E, so a single element of another type throws
				// InvalidCastException and no list is returned.
				output.Add((E)value);
			}
			return output;
		}

		public static List<O> convertList<I, O>(IEnumerable<I> listInput, Func<I, O> keySelector)
		{
			List<O> list = new List<O>();
			if (listInput != null)
			{
				foreach (I input in listInput)
				{
					O output = keySelector(input);
					// Null outputs are dropped, so the result can be shorter than the input.
					if (output != null)
					{
						list.Add(output);
					}
				}
			}
			return list;
		}
	}

}
