/*
 * Describes one encodable field: a reflected FieldInfo plus an IFieldEncoder set through
 * Annotation. Order, bits, exclusion, device type and size limits come from the IFieldEncoder.
 * Mask, size, checksum and container settings are read as attributes on the field, so a Property
 * with no field reports none of them. Properties sort by Order. Checksum algorithm instances are
 * cached once per algorithm type and shared by every Property.
 */
using System;
using GalviNia.crc;
using GalviNia.encode.annotation;
using GalviNia.encode.format;
using GalviNia.logger;
using GalviNia.utility;
using TorneLor.utility;
using System.Reflection;

namespace GalviNia.encode
{

	using IChecksumEncoder = GalviNia.encode.annotation.IChecksumEncoder;

	public class Property : IComparable<Property>
	{

		/// <summary>
		/// Filled lazily by GetChecksumAlgorithm while it holds a lock on typeof(Property).
		/// </summary>
		private static readonly ClassHashMap<IChecksumAlgorithm<int?>> mapChecksums = new ClassHashMap<IChecksumAlgorithm<int?>>();

		private readonly int baseOrder;

		private readonly FieldInfo property;
		private IFieldEncoder annotation;

		public Property(Type classType, object property, int baseOrder)
		{
			this.baseOrder = baseOrder;
			this.ClassType = classType;

			// The cast accepts a FieldInfo or null; any other object throws InvalidCastException
			// here.
			this.property = (FieldInfo) property;
		}

		public virtual string PropertyName
		{
			get
			{
				string propertyName = null;
				if (property != null)
				{
					propertyName = property.Name;
				}
				return propertyName;
			}
		}

		public virtual string ValueMask
		{
			get
			{
				string valueMask = null;

				IMapEncoder annotationEncoder = MapEncoder;
				if (annotationEncoder != null)
				{
					valueMask = annotationEncoder.ValueMask;
				}
				// An empty string counts as no value mask, so hasValueMask only needs to test for
				// null.
				if (valueMask == null || valueMask.Length == 0)
				{
					valueMask = null;
				}

				return valueMask;
			}
		}

		public virtual bool RequireMask
		{
			get
			{
				bool require = false;

				// Annotations are tried in the order map, class, collection. The first one present
				// decides, even if another is also on the field.
				IMapEncoder annotationEncoder = MapEncoder;
				if (annotationEncoder != null)
				{
					require = annotationEncoder.RequireMask;
				}
				else
				{
					IClassEncoder annotationClassEncoder = ClassEncoder;
					if (annotationClassEncoder != null)
					{
						require = annotationClassEncoder.RequireMask;
					}
					else
					{
						ICollectionEncoder annotationCollectionEncoder = CollectionEncoder;
						if (annotationCollectionEncoder != null)
						{
							require = annotationCollectionEncoder.RequireMask;
						}
					}
				}


				return require;
			}
		}

		public virtual bool RequireValueMask
		{
			get
			{
				bool require = false;

				IMapEncoder annotationEncoder = MapEncoder;
				if (annotationEncoder != null)
				{
					require = annotationEncoder.RequireValueMask;
				}

				return require;
			}
		}

		public virtual string Mask
		{
			get
			{
				string mask = null;

				IMapEncoder annotationEncoder = MapEncoder;
				if (annotationEncoder != null)
				{
					mask = annotationEncoder.Mask;
				}
				else
				{
					IClassEncoder annotationClassEncoder = ClassEncoder;
					if (annotationClassEncoder != null)
					{
						mask = annotationClassEncoder.Mask;
					}
					else
					{
						ICollectionEncoder annotationCollectionEncoder = CollectionEncoder;
						if (annotationCollectionEncoder != null)
						{
							mask = annotationCollectionEncoder.Mask;
						}
					}
				}
				// An empty mask from the deciding annotation becomes null, so hasMask is false for
				// it.
				if (mask == null || mask.Length == 0)
				{
					mask = null;
				}

				return mask;
			}
		}

		public virtual string MaskOf
		{
			get
			{
				string maskOf = null;

				IEncoder annotationEncoder = GetEncoderAnnotation<IEncoder>(typeof(IEncoder));
				if (annotationEncoder != null && annotationEncoder.MaskOf != null && annotationEncoder.MaskOf.Length > 0)
				{
					maskOf = annotationEncoder.MaskOf;
				}
				// MaskOf is accepted only on int, long or their nullable forms. On any other field
				// type, every read calls throwException.
				if (maskOf != null && Type != typeof(long) && Type != typeof(int) && Type != typeof(long?) && Type != typeof(int?))
				{
					LoggingException.throwException(string.Format("INVALID MASK ENCODER ON PROPERTY \"{0}\", PROPERTY MUST BE LONG OR INTEGER CLASS!", ToString()), ToString());
				}

				return maskOf;
			}
		}

		public virtual bool Now
		{
			get
			{
				return false;
			}
		}

		public virtual string SizeOf
		{
			get
			{
				string sizeOf = null;

				IEncoder annotationEncoder = GetEncoderAnnotation<IEncoder>(typeof(IEncoder));
				if (annotationEncoder != null && annotationEncoder.SizeOf != null && annotationEncoder.SizeOf.Length > 0)
				{
					sizeOf = annotationEncoder.SizeOf;
				}
				// The same type rule as MaskOf.
				if (sizeOf != null && Type != typeof(long) && Type != typeof(int) && Type != typeof(long?) && Type != typeof(int?))
				{
					LoggingException.throwException(string.Format("INVALID SIZE ENCODER ON PROPERTY \"{0}\", PROPERTY MUST BE LONG OR INTEGER CLASS!", ToString()), ToString());
				}
				return sizeOf;
			}
		}

		public virtual ICollectionEncoder CollectionEncoder
		{
			get
			{
				return GetEncoderAnnotation<ICollectionEncoder>(typeof(ICollectionEncoder));
			}
		}

		public virtual IClassEncoder ClassEncoder
		{
			get
			{
				return GetEncoderAnnotation<IClassEncoder>(typeof(IClassEncoder));
			}
		}

		public virtual IMapEncoder MapEncoder
		{
			get
			{
				return GetEncoderAnnotation<IMapEncoder>(typeof(IMapEncoder));
			}
		}

		public virtual IPropertyEncoder PropertyEncoder
		{
			get
			{
				return GetEncoderAnnotation<IPropertyEncoder>(typeof(IPropertyEncoder));
			}
		}

		public virtual IChecksumEncoder ChecksumEncoder
		{
			get
			{
				return GetEncoderAnnotation<IChecksumEncoder>(typeof(IChecksumEncoder));
			}
		}

		public virtual IDataSizeEncoder DataSizeEncoder
		{
			get
			{
				return GetEncoderAnnotation<IDataSizeEncoder>(typeof(IDataSizeEncoder));
			}
		}

		public virtual IChecksumAlgorithm<int?> ChecksumAlgorithm
		{
			get
			{
				IChecksumEncoder checksumEncoder = ChecksumEncoder;
				if (checksumEncoder != null)
				{
					// Turns the annotation's algorithm type into a shared instance, so every
					// property naming that type gets the same object.
					return GetChecksumAlgorithm(checksumEncoder.Algorithm);
				}
				return null;
			}
		}

		public virtual int Order
		{
			get
			{
				// Without an IFieldEncoder the order is -1. A positive base order shifts the
				// annotation order: base 100 with annotation order 3 gives 103, while base 0 or -1
				// leaves it at 3.
				int order = -1;
				if (annotation != null)
				{
					if (baseOrder > 0)
					{
						order = (baseOrder + annotation.Order);
					}
					else
					{
						order = annotation.Order;
					}
				}
				return order;
			}
		}

		/// <summary>
		/// The raw annotation order without the base-order shift; only ToString reads it.
		/// </summary>
		private int AnnotationOrder
		{
			get
			{
				int order = -1;
				if (annotation != null)
				{
					order = annotation.Order;
				}
				return order;
			}
		}

		public virtual bool Exclude
		{
			get
			{
				bool exclude = false;
				if (annotation != null)
				{
					exclude = annotation.Exclude;
				}
				return exclude;
			}
		}

		/// <summary>
		/// Bits, DeviceType and MaxByteSize fall back to 0 when no IFieldEncoder is set.
		/// </summary>
		public virtual int Bits
		{
			get
			{
				int bits = 0;
				if (annotation != null)
				{
					bits = annotation.Bits;
				}
				return bits;
			}
		}

		public virtual bool JniDependentBits
		{
			get
			{
				bool jni = false;
				if (annotation != null)
				{
					jni = annotation.JniDependentBits;
				}
				return jni;
			}
		}

		public virtual bool PrimitiveType
		{
			get
			{
				return false;
			}
		}

		public virtual IFieldEncoder Annotation
		{
			get
			{
				return annotation;
			}
			set
			{
				this.annotation = value;
			}
		}


		public virtual Type Type
		{
			get
			{
				// Reads the field type. Subclasses with no field, such as Primitive, override
				// this.
				return property.FieldType;
			}
		}
		public virtual BaseFormat Format {get; set;}

		public virtual int? JniBits {get; set;}

		public virtual Type ClassType {get;}

		public virtual int BaseOrder
		{
			get
			{
				return baseOrder;
			}
		}


		/// <summary>
		/// Compares by Order only, so two distinct properties with equal orders compare as 0, and
		/// this method does not fix their relative position after sorting.
		/// </summary>
		public virtual int CompareTo(Property o)
		{
			if (this == o)
			{
				return 0;
			}

			int k1Order = Order;
			int k2Order = o.Order;

			if (k1Order < k2Order)
			{
				return -1;
			}
			else if (k1Order > k2Order)
			{
				return 1;
			}

			return 0;
		}

		private static IChecksumAlgorithm<int?> GetChecksumAlgorithm(Type algorithmClass)
		{
			// The lock covers both lookup and creation, so each algorithm type gets at most one
			// stored instance. Activator.CreateInstance needs a public parameterless constructor.
			lock (typeof(Property))
			{
				IChecksumAlgorithm<int?> algorithm = mapChecksums.get(algorithmClass);
				if (algorithm == null)
				{
					try
					{
						algorithm = (IChecksumAlgorithm<int?>)Activator.CreateInstance(algorithmClass);
						mapChecksums.put(algorithmClass, algorithm);
					}
					catch (Exception e)
					{
						// A type that cannot be created or cast is logged, then reported through
						// throwException with its type name.
						LoggingException.exception(e);
						LoggingException.throwException(string.Format("UNABLE TO LOAD ALGORITHM CLASS {0}", algorithmClass.FullName), algorithmClass.FullName);
					}
				}
				return algorithm;
			}
		}

		public virtual bool HasAnnotation()
		{
			return this.annotation != null;
		}

		public virtual bool hasMask()
		{
			return Mask != null;
		}

		public virtual bool hasValueMask()
		{
			return ValueMask != null;
		}

		private T GetEncoderAnnotation<T>(Type annotationClass) where T:System.Attribute
		{
			
			T annotation;
			annotation = null;

			if (property != null)
			{
				// GetCustomAttribute returns null when the field has no attribute of type T, and
				// null is also returned when there is no field.
				annotation = property.GetCustomAttribute<T>();
			}
			return annotation;

		}

		public override string ToString()
		{
			int order = Order;
			int annotationOrder = AnnotationOrder;

			AStringBuilder sb = new AStringBuilder();
			// Prints as "#order name", adding "(aN)" when the base order shifted the value: base
			// 100 with annotation order 3 prints "#103(a3) name".
			sb.Append("#").Append(Order);
			if (order != annotationOrder)
			{
				sb.Append("(a").Append(annotationOrder).Append(")");
			}
			sb.Append(" ");
			sb.Append(PropertyName);

			return sb.ToString();
		}

		public virtual FieldInfo getProperty()
		{
			return property;
		}

		public virtual int DeviceType
		{
			get
			{
				int deviceType = 0;
				if (annotation != null)
				{
					deviceType = annotation.DeviceType;
				}
				return deviceType;
			}
		}

		public virtual int MaxByteSize
		{
			get
			{
				int maxByteSize = 0;
				if (annotation != null)
				{
					maxByteSize = annotation.MaxByteSize;
				}
				return maxByteSize;
			}
		}




	}

}
