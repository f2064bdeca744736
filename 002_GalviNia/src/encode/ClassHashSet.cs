/*
 * Set of types where contains answers false for null, then checks membership by exact type
 * equality.
 */
using System;
using System.Collections.Generic;

namespace GalviNia.encode
{
	/// <summary>
	/// Set of exact types.
	/// </summary>
	public class ClassHashSet : HashSet<Type>
	{
		public virtual void put(Type clazz)
		{
			Add(clazz);
		}

		public virtual bool contains(Type clazz)
		{
			return clazz != null && Contains(clazz);
		}
	}
}
