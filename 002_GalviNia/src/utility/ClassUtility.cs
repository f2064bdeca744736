using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using GalviNia.encode.annotation;
using GalviNia.message;
using TorneLor.matcher;
using Range = GalviNia.message.Range;

namespace GalviNia.utility
{
	/// <summary>
	/// Reflection helpers on message objects. "Blowing" an object gives every encoded field that is
	/// still null a default value (0, false, "", now, an empty value object) and goes on into the
	/// nested objects already set, so a request built from it asks for every field. Fields marked
	/// Blow = false, or never encoded, are left as they are.
	/// </summary>
	public static class ClassUtility
	{
		private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static void blow(object instance)
		{
			blow(instance, new HashSet<object>(new ReferenceComparer()));
		}

		public static void blowMap<K, V>(IDictionary<K, V> map, IList<K> keys, Type valueClass)
		{
			if (map == null || keys == null)
			{
				return;
			}
			foreach (K key in keys)
			{
				V value;
				if (!map.TryGetValue(key, out value) || value == null)
				{
					value = (V) Activator.CreateInstance(valueClass);
					map[key] = value;
				}
				blow(value);
			}
		}

		/// <summary>
		/// Sets every field of the instance to its default value. Nested objects whose type name
		/// matches the pattern (and the elements of such collections) are cleared first, down to
		/// the given depth.
		/// </summary>
		public static void clear(object instance, int depth, string pattern)
		{
			clear(instance, depth, new ArrayStringMatcher(pattern), new HashSet<object>(new ReferenceComparer()));
		}

		/// <summary>
		/// True when the type is, or derives from, or implements a construction of the open generic
		/// type, e.g. (BinHeader, typeof(Header&lt;,&gt;)).
		/// </summary>
		public static bool isGenericAssignableFrom(Type type, Type genericClass)
		{
			if (type == null || genericClass == null)
			{
				return false;
			}
			if (!genericClass.GetTypeInfo().IsGenericTypeDefinition)
			{
				return genericClass.GetTypeInfo().IsAssignableFrom(type.GetTypeInfo());
			}
			for (Type current = type; current != null; current = current.GetTypeInfo().BaseType)
			{
				if (current.GetTypeInfo().IsGenericType && current.GetGenericTypeDefinition() == genericClass)
				{
					return true;
				}
			}
			foreach (Type implemented in type.GetTypeInfo().ImplementedInterfaces)
			{
				if (implemented.GetTypeInfo().IsGenericType && implemented.GetGenericTypeDefinition() == genericClass)
				{
					return true;
				}
			}
			return false;
		}

		private static void blow(object instance, ISet<object> visited)
		{
			if (instance == null || !visited.Add(instance))
			{
				return;
			}
			for (Type clazz = instance.GetType(); clazz != null && clazz != typeof(object); clazz = clazz.GetTypeInfo().BaseType)
			{
				foreach (FieldInfo field in clazz.GetFields(FIELDS))
				{
					if (field.IsInitOnly || !isBlowable(field))
					{
						continue;
					}
					object value = field.GetValue(instance);
					if (value == null)
					{
						value = getDefaultValue(field.FieldType);
						if (value != null)
						{
							field.SetValue(instance, value);
						}
					}
					else if (isNested(value.GetType()))
					{
						blow(value, visited);
					}
				}
			}
		}

		/// <summary>
		/// Encoded (an order above 0 and not excluded by at least one encoder attribute) and not
		/// marked Blow = false by any of them.
		/// </summary>
		private static bool isBlowable(FieldInfo field)
		{
			bool encoded = false;
			foreach (IFieldEncoder encoder in field.GetCustomAttributes<IFieldEncoder>())
			{
				if (!encoder.Blow)
				{
					return false;
				}
				if (encoder.Order > 0 && !encoder.Exclude)
				{
					encoded = true;
				}
			}
			return encoded;
		}

		private static object getDefaultValue(Type type)
		{
			Type valueType = Nullable.GetUnderlyingType(type) ?? type;
			if (valueType == typeof(string))
			{
				return "";
			}
			if (valueType == typeof(bool))
			{
				return false;
			}
			if (valueType == typeof(DateTime))
			{
				return DateTime.Now;
			}
			if (valueType == typeof(ByteArray))
			{
				return new ByteArray(new byte[0]);
			}
			if (valueType == typeof(RecurrentDate) || valueType == typeof(Range))
			{
				return Activator.CreateInstance(valueType);
			}
			if (valueType.GetTypeInfo().IsEnum)
			{
				return Enum.ToObject(valueType, 0);
			}
			if (valueType.GetTypeInfo().IsPrimitive || valueType == typeof(decimal))
			{
				return Convert.ChangeType(0, valueType);
			}
			return null;
		}

		private static bool isNested(Type type)
		{
			TypeInfo info = type.GetTypeInfo();
			return info.IsClass && type != typeof(string) && !type.IsArray && !typeof(IEnumerable).GetTypeInfo().IsAssignableFrom(info)
				&& type != typeof(ByteArray) && type != typeof(RecurrentDate) && type != typeof(Range);
		}

		private static void clear(object instance, int depth, ArrayStringMatcher matcher, ISet<object> visited)
		{
			if (instance == null || !visited.Add(instance))
			{
				return;
			}
			for (Type clazz = instance.GetType(); clazz != null && clazz != typeof(object); clazz = clazz.GetTypeInfo().BaseType)
			{
				foreach (FieldInfo field in clazz.GetFields(FIELDS))
				{
					if (field.IsLiteral)
					{
						continue;
					}
					object value = field.GetValue(instance);
					if (value == null)
					{
						continue;
					}
					if (depth > 0)
					{
						if (value is IEnumerable && !(value is string))
						{
							IEnumerable items = value is IDictionary ? ((IDictionary) value).Values : (IEnumerable) value;
							foreach (object item in items)
							{
								if (item != null && matcher.match(item.GetType().FullName, true))
								{
									clear(item, depth - 1, matcher, visited);
								}
							}
						}
						else if (matcher.match(value.GetType().FullName, true))
						{
							clear(value, depth - 1, matcher, visited);
						}
					}
					field.SetValue(instance, null);
				}
			}
		}

		private sealed class ReferenceComparer : IEqualityComparer<object>
		{
			public new bool Equals(object x, object y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(object obj)
			{
				return RuntimeHelpers.GetHashCode(obj);
			}
		}
	}
}
