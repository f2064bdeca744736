using System;

namespace GalviNia.utility
{
	/// <summary>
	/// Map keyed by the exact type: get of a type never put gives the default value (null).
	/// </summary>
	public class ClassHashMap<T> : HashMap<Type, T>
	{
		public virtual T get(Type clazz)
		{
			if (clazz == null)
			{
				return default(T);
			}
			return this[clazz];
		}

		public virtual void put(Type clazz, T value)
		{
			this[clazz] = value;
		}
	}
}
