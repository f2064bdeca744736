/*
 * Wraps one object so the encoders can reach its properties by reflection and, for collections,
 * its elements. Getters and setters are found by naming convention and cached per runtime type in
 * static maps shared by all instances, then copied into per-instance maps. A collection is copied
 * into a snapshot list when the Variable is built and whenever refreshIterator runs. hasNext and
 * next walk that snapshot and set the element that getGetter returns for iterable instances.
 * MoveNext and Current give an IEnumerator view over the same snapshot iterator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorneLor.utility;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.utility;
using Range = GalviNia.message.Range;

namespace GalviNia.encode
{
	public class Variable : IEnumerator
	{
	

		/// <summary>
		/// Keyed by runtime type, then by property name; each map is guarded by a lock on the map
		/// itself.
		/// </summary>
		private static readonly ClassHashMap<HashMap<string, MethodInfo>> mapCacheGetters = new ClassHashMap<HashMap<string, MethodInfo>>();
		private static readonly ClassHashMap<HashMap<string, MethodInfo>> mapCacheSetters = new ClassHashMap<HashMap<string, MethodInfo>>();
		/// <summary>
		/// Types whose instances InstancePrimitive reports as primitive.
		/// </summary>
		private static readonly ClassHashSet setPrimitives = populatePrimitives();

		private readonly object instance;
		private readonly HashMap<string, MethodInfo> mapGetters;
		private readonly HashMap<string, MethodInfo> mapSetters;

		private object currentElement = null;
		private long currentMask;
		private IEnumerator instanceIt;
		private bool instanceIterable = false;

		public Variable(object instance)
		{
			mapGetters = new HashMap<string, MethodInfo>();
			mapSetters = new HashMap<string, MethodInfo>();

			this.instance = instance;
			Current = null;
			refreshIterator();
			// Mask defaults to -1, with all bits set, unless the two-argument constructor supplies
			// one.
			Mask = -1;
			currentMask = 0;
		}

		public Variable(object instance, long mask) : this(instance)
		{
			Mask = mask;
		}

		public virtual bool InstancePrimitive
		{
			get
			{
				return instance != null && setPrimitives.contains(instance.GetType());
			}
		}

		public virtual Type InstanceClass
		{
			get
			{
				return instance == null ? null : instance.GetType();
			}
		}

		public virtual object First
		{
			get
			{
				if (!IterableType)
				{
					return null;
				}
				object first = null;
				// Reads the live instance, not the snapshot, so it sees changes made after the
				// last refreshIterator.
				if (instance is ICollection && ((ICollection) instance).Count > 0)
				{
					IEnumerator enumerator = ((ICollection) instance).GetEnumerator();
					if (enumerator.MoveNext())
					{
						first = enumerator.Current;
					}
				}
				return first;
			}
		}

		public virtual object Instance
		{
			get
			{
				return instance;
			}
		}

		public virtual bool IterableType
		{
			get
			{
				return instanceIterable;
			}
		}

		public virtual long Mask {get;}


		

		public virtual long CurrentMask
		{
			get
			{
				return currentMask;
			}
			set
			{
				currentMask = value;
			}
		}


		
		private static MethodInfo getCacheGetter(Type keyClass, string property)
		{
			MethodInfo getter = null;
			lock (mapCacheGetters)
			{
				HashMap<string, MethodInfo> mapGetters = mapCacheGetters.get(keyClass);
				if (mapGetters != null)
				{
					getter = mapGetters[property];
				}
			}
			return getter;
		}

		private static void putCacheGetter(Type keyClass, string property, MethodInfo getter)
		{
			lock (mapCacheGetters)
			{

				HashMap<string, MethodInfo> mapGetters = mapCacheGetters.get(keyClass);
				if (mapGetters == null)
				{
					mapGetters = new HashMap<string, MethodInfo>();
					mapCacheGetters.put(keyClass, mapGetters);
				}
				mapGetters[property] = getter;
			}
		}

		private static MethodInfo getCacheSetter(Type keyClass, string property)
		{
			MethodInfo setter = null;
			lock (mapCacheSetters)
			{
				HashMap<string, MethodInfo> mapSetters = mapCacheSetters.get(keyClass);
				if (mapSetters != null)
				{
					setter = mapSetters[property];
				}
			}
			return setter;
		}

		private static void putCacheSetter(Type keyClass, string property, MethodInfo setter)
		{
			lock (mapCacheSetters)
			{

				HashMap<string, MethodInfo> mapSetters = mapCacheSetters.get(keyClass);
				if (mapSetters == null)
				{
					mapSetters = new HashMap<string, MethodInfo>();
					mapCacheSetters.put(keyClass, mapSetters);
				}
				mapSetters[property] = setter;
			}
		}

		private static ClassHashSet populatePrimitives()
		{
			ClassHashSet set = new ClassHashSet();
			set.put(typeof(double));
			set.put(typeof(float));
			set.put(typeof(int));
			set.put(typeof(long));
			set.put(typeof(string));
			set.put(typeof(DateTime));
			set.put(typeof(RecurrentDate));
			set.put(typeof(Range));
			return set;
		}

		public bool MoveNext()
		{
			// Uses the same snapshot iterator as hasNext and next, so each call of any of them
			// moves one position forward.
			bool has = instanceIt.MoveNext();
			Current = has ? instanceIt.Current : null;
			return has;
		}

		public void Reset()
		{
			throw new System.NotSupportedException();
		}

		public object Current { get; private set; }

		public virtual void refreshIterator()
		{
			instanceIt = iterator();
		}

		public virtual Type[] getGenerics(string property)
		{
			MethodInfo getter = getGetterMethod(property);
			if (getter == null)
			{
				return null;
			}
			// Returns the generic arguments of the getter's return type. A getter returning
			// Dictionary<string, int> gives [string, int], and a non-generic return type gives an
			// empty array.
			return getter.ReturnType.GetTypeInfo().GenericTypeArguments.ToList().ToArray();
		}

		private IEnumerator iterator()
		{
			// The snapshot holds copied elements, so later changes to the instance are not seen
			// until refreshIterator runs again. A non-collection gets an empty snapshot and is not
			// iterable.
			currentElement = null;
			instanceIterable = false;
			IList list = new List<object>();
			if (instance is ICollection)
			{
				foreach (object element in (ICollection) instance)
				{
					list.Add(element);
				}
				instanceIterable = true;
			}
			return list.GetEnumerator();
		}

		public virtual bool hasNext()
		{
			// This is not a pure test: it consumes the next element and stores it as the current
			// element, or stores null at the end.
			bool has = instanceIt.MoveNext();
			currentElement = has ? instanceIt.Current : null;
			return has;
		}

		public virtual object current()
		{
			return currentElement;
		}

		public virtual object next()
		{
			// hasNext has already moved forward, so instanceIt.Current is that same element.
			if (hasNext())
			{
				object current = instanceIt.Current;
				currentElement = current;
				return current;
			}
			return null;
		}

		public virtual void remove()
		{
			throw new System.NotSupportedException("Not supported yet.");
		}

		public override string ToString()
		{
			AStringBuilder sb = new AStringBuilder();

			sb.Append("(").Append(instance == null ? "null" : instance.GetType().Name).Append(") ");
			sb.Append(instance);

			return sb.ToString();
		}

		public virtual object getGetter(string property, bool silent)
		{
			object value;
			// For a collection the property name is ignored, and the element last reached by
			// hasNext or next is returned.
			if (IterableType)
			{
				value = currentElement;
			}
			else
			{
				MethodInfo method = getGetterMethod(property);
				// With silent set, a missing getter and a getter that throws both end in a null
				// value, with no error. A null instance gives null either way.
				if (method == null && instance != null && !silent)
				{
					LoggingException.throwArgumentException(string.Format("UNABLE TO LOAD GETTER FOR PROPERTY \"{0}\" IN CLASS {1}", property, instance.GetType()), property, instance.GetType());
				}

				try
				{
					if (instance == null)
					{
						value = null;
					}
					else
					{
						object[] parameters = new object[] {};
						value = method.Invoke(instance, parameters);
					}
				}
				catch (Exception e)
				{
					if (!silent)
					{
						LoggingException.exception(e);
						LoggingException.throwException(string.Format("ERRORS INVOKING GETTER \"{0}\" METHOD!", property), property);
					}
					value = null;
				}
			}
			return value;
		}

		public virtual object getGetter(string property)
		{
			return getGetter(property, false);
		}

		public virtual void setSetter(string property, object value, bool silent)
		{
			// For a list the value is appended and the property name is ignored.
			if (instance is IList)
			{
				((IList) instance).Add(value);
			}
			else
			{
				MethodInfo method = getSetterMethod(property);
				// A missing setter is reported unless silent is set; in silent mode the call does
				// nothing.
				if (method == null && !silent)
				{
					LoggingException.throwException(string.Format("UNABLE TO LOAD SETTER FOR PROPERTY \"{0}\" IN CLASS {1}", property, instance.GetType()), property, instance.GetType());
				}
				if (method != null)
				{
					try
					{
						object[] parameters = new object[] {value};
						method.Invoke(instance, parameters);
					}
					catch (Exception e)
					{
						if (!silent)
						{
							LoggingException.exception(e);
							LoggingException.throwException(string.Format("ERRORS INVOKING SETTER \"{0}\" METHOD!", property), property);
						}
					}
				}
			}
		}

		public virtual void setSetter(string property, object value)
		{
			setSetter(property, value, false);
		}

		private string getMethodName(string prefix, string name)
		{
			AStringBuilder sb = new AStringBuilder();
			sb.Append(prefix);
			// Builds the accessor name by upper-casing the first letter: prefix "get_" with name
			// "speed" gives "get_Speed". A name that already starts with a capital is used as it
			// is. The name must have at least one character.
			char lower = name[0];
			if (char.IsLower(lower))
			{
				sb.Append(System.Convert.ToString(lower).ToUpper());
				sb.Append(name.Substring(1, name.Length - 1));
			}
			else
			{
				sb.Append(name);
			}
			return sb.ToString();
		}

		private bool isGetter(string property, MethodInfo method)
		{
			bool getter = true;
			// Accepts either the accessor name get_X or isX. A matching method that takes
			// parameters goes to throwException.
			string methodGetName = getMethodName("get_", property);
			if (!method.Name.Equals(methodGetName))
			{
				methodGetName = getMethodName("is", property);
				if (!method.Name.Equals(methodGetName))
				{
					getter = false;
				}
			}
			if (getter)
			{
				getter = method.GetParameters().Length == 0;
				if (!getter)
				{
					LoggingException.throwException(string.Format("GETTER {0} DOES NOT RESPECT JAVABEANS RFC!", method), method);
				}
			}

			return getter;
		}

		private bool isSetter(string property, MethodInfo method)
		{
			bool setter = true;
			// The result depends only on the set_X name match.
			string methodSetName = getMethodName("set_", property);
			if (!method.Name.Equals(methodSetName))
			{
				setter = false;
			}
			if (setter)
			{
				if (method.GetParameters().Length == 1 && typeof(void) == method.ReturnType)
				{
					setter = true;
				}
			}
			return setter;
		}

		public virtual bool discoverMethods(string property)
		{
			if (instance == null)
			{
				return false;
			}
			Type keyClass = instance.GetType();
			MethodInfo getter = getCacheGetter(keyClass, property);
			MethodInfo setter = getCacheSetter(keyClass, property);

			// The static cache is checked first. The type's methods are scanned only when neither
			// accessor is cached, and the results, found or not, are stored back.
			if (getter == null && setter == null)
			{
				foreach (MethodInfo method in instance.GetType().GetRuntimeMethods().ToList())
				{
					// Scanning stops as soon as both accessors are found.
					if (getter != null && setter != null)
					{
						break;
					}
					try
					{
						if (isGetter(property, method))
						{
							getter = method;
						}
						else if (isSetter(property, method))
						{
							setter = method;
						}
					}
					catch (Exception e)
					{
						LoggingException.exception(e);
					}
				}

				putCacheGetter(keyClass, property, getter);
				putCacheSetter(keyClass, property, setter);
			}

			mapGetters[property] = getter;
			mapSetters[property] = setter;
			// True only when both a getter and a setter exist.
			return (getter != null && setter != null);
		}

		public virtual MethodInfo getGetterMethod(string property)
		{
			// A null per-instance entry triggers discovery, which fills both per-instance maps for
			// this property.
			MethodInfo getter = mapGetters[property];
			if (getter == null)
			{
				discoverMethods(property);
				getter = mapGetters[property];
			}
			return getter;
		}

		public virtual MethodInfo getSetterMethod(string property)
		{
			MethodInfo setter = mapSetters[property];
			if (setter == null)
			{
				discoverMethods(property);
				setter = mapSetters[property];
			}
			return setter;
		}

		public virtual object remove(int index)
		{
			object valueRemoved = null;
			if (instance is IList)
			{
				// A list removes the element in place. Any other collection is copied, the element
				// at index is removed from the copy, and the instance is cleared and refilled
				// through its reflected Clear and Add. Removing index 0 from {a, b, c} returns a
				// and leaves b, c in enumeration order.
				IList list = (IList) instance;
				valueRemoved = list[index];
				list.RemoveAt(index);
			}
			else if (instance is ICollection)
			{
				ICollection icollection = (ICollection) instance;
				IList list = new List<object>();
				foreach (object element in icollection)
				{
					list.Add(element);
				}
				valueRemoved = list[index];
				list.RemoveAt(index);
				// A collection that is not a list is rebuilt through its own Clear and Add.
				instance.GetType().GetMethod("Clear").Invoke(instance, null);
				MethodInfo add = instance.GetType().GetMethod("Add");
				foreach (object element in list)
				{
					add.Invoke(instance, new object[] { element });
				}
			}
			else
			{
				// An instance that is not a collection is reported through throwException.
				LoggingException.throwException(string.Format("UNABLE TO REMOVE ELEMENT WITH INDEX {0}. INSTANCE CLASS {1} NOT IMPLEMENT COLLECTION INTERFACE!", index, instance.GetType()), index, instance.GetType());
			}
			return valueRemoved;
		}

		public virtual void pushValue(object value)
		{
			// Only lists accept pushed values; anything else is reported with the value and both
			// classes.
			if (instance is IList)
			{
				((IList) instance).Add(value);
			}
			else
			{
				LoggingException.throwException(string.Format("UNABLE TO PUSH NEW ELEMENT \"{0}\" OF CLASS {1}. INSTANCE CLASS {2} NOT IMPLEMENT COLLECTION INTERFACE!", value.ToString(), value.GetType(), instance.GetType()), value.ToString(), value.GetType(), instance.GetType());
			}
		}




	}

}
