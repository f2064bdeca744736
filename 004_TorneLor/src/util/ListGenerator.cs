/*
 * Three abstract helpers build collections through a subclass hook. ListGenerator maps each input
 * through getItem and drops null results; MapGenerator indexes items by getKey, keeping the first
 * item per key and setting the rest aside as duplicates; MapListGenerator groups every item under
 * its key in input order. The work runs inside a constructor or generate, so the abstract hooks
 * can execute during the base constructor, before a subclass's own constructor body has run.
 */
using System.Collections.Generic;

namespace TorneLor.util
{
	/// <summary>
	/// Generator interface 
	/// </summary>
	/// <param name="I">Input type result</param>
	/// <param name="O">Outpup type result</param>

	public abstract class ListGenerator<I, O>
	{
		/// <summary>
		/// Holds the generated list, or the destination list when one was passed and filled.
		/// </summary>
		private List<O> result;


		protected abstract O getItem(I item);

		public ListGenerator(List<I> list)
		{
			result = getList(list);
		}

		public ListGenerator(List<I> list, List<O> destination)
		{
			result = getList(list);
			// Only a non-empty result is moved: inputs mapping to x and y are appended to
			// destination, which becomes the result; with no values the new empty list stays the
			// result and destination is untouched.
			if (result != null && result.Count > 0)
			{
				destination.AddRange(result);
				result.Clear();
				result = destination;
			}
		}

		///
		/// <summary>
		/// Generates list 
		/// </summary>
		/// <param name="listInput"></param>
		/// <returns>output list</returns>
		protected List<O> getList(List<I> listInput)
		{
			List<O> result = new List<O>();
			if (listInput != null && listInput.Count > 0)
			{
				foreach (I item in listInput)
				{
					O value = getItem(item); 
					// Null outputs are dropped, so the result can be shorter than the input; for a
					// value-type O this test never fails.
					if (value != null)
					{
						result.Add(value);
					}
				}
			}
			return result;
		}

		public List<O> getResult()
		{
			return result;
		}

	}

	public abstract class MapGenerator<K, V>
	{
		/// <summary>
		/// Null until a list-taking constructor or generate runs, and again after dispose.
		/// </summary>
		private IDictionary<K, V> result;

		private IDictionary<K, IList<V>> duplicates;


		private bool keepAlmostOneDuplicate;


		public MapGenerator()
		{
			this.keepAlmostOneDuplicate = true;
		}


		public MapGenerator(ICollection<V> list)
		{
			this.keepAlmostOneDuplicate = true;
			this.result = genMap(list);
		}

		protected internal abstract K getKey(V item);


		public virtual void generate<T1>(ICollection<V> list)
		{
			this.result = genMap(list);
		}

		protected internal virtual IDictionary<K, V> genMap(ICollection<V> list)
		{

			IDictionary<K, V> result = new Dictionary<K, V>();
			// Duplicates are rebuilt on each call, so a second generate discards the earlier
			// duplicates.
			this.duplicates = new Dictionary<K, IList<V>>();

			if (list != null && list.Count > 0)
			{

				foreach (V item in list)
				{
					K key = getKey(item);
					if (key != null)
					{
						// The first item for a key wins: for A, B, C all with key k, the map holds
						// A and Duplicates[k] holds B and C. Items whose key is null are skipped
						// entirely.
						if (!result.ContainsKey(key))
						{
							result[key]= item;
						}
						else
						{
							// duplicated key
							IList<V> duplicates;
							this.duplicates.TryGetValue(key, out duplicates);
							if (duplicates == null)
							{
								duplicates = new List<V>();
								this.duplicates[key]= duplicates;
							}

							duplicates.Add(item);
						}
					}
				}
			}
			return result;
		}

		public virtual IDictionary<K, V> HashMap
		{
			get
			{
				return this.result;
			}
		}

		public virtual IDictionary<K, IList<V>> Duplicates
		{
			get
			{
				return this.duplicates;
			}
		}

		public virtual void dispose()
		{
			// Clears both collections before dropping them, which also empties any dictionary a
			// caller obtained from HashMap or Duplicates.
			if (this.duplicates != null)
			{
				this.duplicates.Clear();
				this.duplicates = null;
			}
			if (this.result != null)
			{
				this.result.Clear();
				this.result = null;
			}
		}
	}


	/// <summary>
	/// Generate Maps or Dictionary on Java  or Dictionary on C#
	/// </summary>
	/// <param name="K"></param>
	/// <param name="V"></param>
	public abstract class MapListGenerator<K, V>
	{

		private IDictionary<K, IList<V>> result;

		/// <summary>
		/// When set, each new per-key list is created with this capacity.
		/// </summary>
		private int? initialCapacity = null;

		public MapListGenerator()
		{
		}

		/// <summary>
		/// Create Map list using collection as input
		/// </summary>
		/// <param name="list"></param>
		public MapListGenerator(ICollection<V> list)
		{
		}


		public abstract K getKey(V item);


		public MapListGenerator(ICollection<V> list, int? initialListCapacity)
		{
			initialCapacity = initialListCapacity;
			this.result = genMap(list);
		}


		public virtual void  generate<T1>(ICollection<V> list, int? initialListCapacity) 
		{
			initialCapacity = initialListCapacity;
			this.result = genMap(list);
		}

		protected internal virtual void beforeInsert(V item)
		{

		}


		private IDictionary<K, IList<V>> genMap(ICollection<V> list)
		{

			IDictionary<K, IList<V>> result = new Dictionary<K, IList<V>>();

			if (list != null && list.Count > 0)
			{

				IList<V> listIn = null;
				foreach (V item in list)
				{
					// beforeInsert runs for every item, including those whose key turns out null
					// and are then skipped.
					beforeInsert(item);
					K key = getKey(item);
					if (key != null)
					{
						if (!result.ContainsKey(key))
						{
							if (initialCapacity != null)
							{
								listIn = new List<V>(initialCapacity.Value);
							}
							else
							{
								listIn = new List<V>();
							}
							result[key]= listIn;
						}
						else
						{
							// Existing keys append to their list, keeping input order in each
							// group: A(k1), B(k2), C(k1) give k1 → A, C and k2 → B.
							listIn = result[key];
						}
						listIn.Add(item);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Null unless the two-argument constructor or generate has run; the other constructors
		/// leave it unset.
		/// </summary>
		public virtual IDictionary<K, IList<V>> HashMap
		{
			get
			{
				return this.result;
			}
		}

	}
}
