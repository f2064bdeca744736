/*
 * Builds and caches the tree of encoders for a message class. Fields come from reflection over the
 * class and its base classes. An instance field is kept when the annotation chosen by the coding
 * type gives it a positive order and does not exclude it. A field with a known format becomes a
 * leaf; any other field gets a class, collection or map encoder, whose children are built
 * recursively from its definition class. Property sets and message encoders are cached in static
 * maps per coding type UUID and per class, so every factory instance shares them.
 */
using GalviNia.encode.annotation;
using GalviNia.encode.format;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.utility;
using System;
using System.Collections.Generic;
using System.Reflection;
using TorneLor.utility;
using ClassHashMapProperty = GalviNia.utility.ClassHashMap<System.Collections.Generic.ISet<GalviNia.encode.Property>>;
using ClassHashMapEncoders = GalviNia.utility.ClassHashMap<GalviNia.encode.MessageEncoder>;
using Range = GalviNia.message.Range;

namespace GalviNia.encode
{
    public class EncodingFactory
    {
        /// <summary>
        /// Static tables shared by all instances: formats by field type, and primitive descriptors
        /// for types encoded as a single value.
        /// </summary>
        private static readonly ClassHashMap<BaseFormat> mapFormats = populateFormats();
        
        private static readonly ClassHashMap<Primitive> mapPrimitives = populatePrimitives();

        private static ClassHashMap<BaseFormat> populateFormats()
        {
            lock (typeof(EncodingFactory))
            {
                ClassHashMap<BaseFormat> map = new ClassHashMap<BaseFormat>();
                map.put(typeof(bool), new BooleanFormat());
                map.put(typeof(DateTime), new DateFormat());
                map.put(typeof(RecurrentDate), new RecurrentDateFormat());
                map.put(typeof(long), new LongFormat());
                map.put(typeof(int), new IntegerFormat());
                map.put(typeof(double), new DoubleFormat());
                map.put(typeof(float), new FloatFormat());
                map.put(typeof(string), new StringFormat());
                map.put(typeof(Range), new RangeFormat());
                map.put(typeof(ByteArray), new ByteArrayFormat());
                map.put(typeof(bool?), new BooleanFormat());
                map.put(typeof(DateTime?), new DateFormat());
                map.put(typeof(long?), new LongFormat());
                map.put(typeof(int?), new IntegerFormat());
                map.put(typeof(double?), new DoubleFormat());
                map.put(typeof(float?), new FloatFormat());
                map.put(typeof(string), new StringFormat());
                return map;
            }
        }

        private static ClassHashMap<Primitive> populatePrimitives()
        {
            lock (typeof(EncodingFactory))
            {
                ClassHashMap<Primitive> map = new ClassHashMap<Primitive>();
                map.put(typeof(bool), new Primitive(typeof(bool)));
                map.put(typeof(DateTime), new Primitive(typeof(DateTime)));
                map.put(typeof(RecurrentDate), new Primitive(typeof(RecurrentDate)));
                map.put(typeof(long), new Primitive(typeof(long)));
                map.put(typeof(int), new Primitive(typeof(int)));
                map.put(typeof(double), new Primitive(typeof(double)));
                map.put(typeof(float), new Primitive(typeof(float)));
                map.put(typeof(byte), new Primitive(typeof(byte)));
                map.put(typeof(string), new Primitive(typeof(string)));
                map.put(typeof(Range), new Primitive(typeof(Range)));
                // A nullable type gets a descriptor of its underlying type, so its format is later
                // looked up under that underlying type.
                map.put(typeof(bool?), new Primitive(typeof(bool)));
                map.put(typeof(DateTime?), new Primitive(typeof(DateTime)));
                map.put(typeof(long?), new Primitive(typeof(long)));
                map.put(typeof(int?), new Primitive(typeof(int)));
                map.put(typeof(double?), new Primitive(typeof(double)));
                map.put(typeof(float?), new Primitive(typeof(float)));
                map.put(typeof(byte?), new Primitive(typeof(byte)));
                return map;
            }
        }

        /// <summary>
        /// Caches keyed first by coding type UUID, then by class; a lookup that returns null is
        /// treated as not yet built.
        /// </summary>
        private static readonly HashMap<int, ClassHashMapProperty> mapProperties = new HashMap<int, ClassHashMapProperty>();

        private static readonly HashMap<int, ClassHashMapEncoders> mapEncoders = new HashMap<int, ClassHashMapEncoders>();

        /// <summary>
        /// Returns the cached encoder for messageClass under the given coding type and builds it on
        /// first use; a null coding type means the default one. If building fails, the error is
        /// logged, null is returned and nothing is cached, so a later call tries again.
        /// </summary>
        public virtual MessageEncoder getMessageEncoder(Type messageClass, IMessageUtility codingType)
        {
            lock (this)
            {
                if (codingType == null)
                {
                    codingType = MessageUtilityFactory.DefaultMessageUtility;
                }
                MessageEncoder messageEncoder = null;
                ClassHashMapEncoders mapProperty;
                lock (mapEncoders)
                {
                    mapProperty = mapEncoders[codingType.UUID];
                    if (mapProperty == null)
                    {
                        mapProperty = new ClassHashMapEncoders();
                        mapEncoders[codingType.UUID] = mapProperty;
                    }
                    messageEncoder = mapProperty.get(messageClass);
                    if (messageEncoder == null)
                    {
                        try
                        {
                            messageEncoder = new MessageEncoder(messageClass);
                            IList<Encoder> listEncoders = getListEncoders(messageClass, codingType);
                            messageEncoder.ListChildren = listEncoders;
                            // Lets a child encoder be found by its field name; a later field with
                            // the same name replaces an earlier one.
                            HashMap<string, Encoder> mapEncoders = new HashMap<string, Encoder>();
                            IEnumerator<Encoder> encoders = listEncoders.GetEnumerator();
                            while (encoders.MoveNext())
                            {
                                Encoder encoder = encoders.Current;
                                Property property = encoder.Property;
                                mapEncoders[property.PropertyName] = encoder;
                            }
                            messageEncoder.MapEncoders = mapEncoders;
                            mapProperty.put(messageClass, messageEncoder);
                        }
                        catch (Exception e)
                        {
                            LoggingException.exception(e);
                            messageEncoder = null;
                        }
                    }
                }
                return messageEncoder;
            }
        }

        /// <summary>
        /// Builds the child encoders for a class. A primitive type yields exactly one leaf for the
        /// value itself. Any other type yields one encoder per collected property, in the set's
        /// order.
        /// </summary>
        private IList<Encoder> getListEncoders(Type clazz, IMessageUtility codingType)
        {
            IList<Encoder> resultList = new List<Encoder>();

            //IGNORANDO VALUTAZIONE PRIMITIVE!
            Primitive primitive = mapPrimitives.get(clazz);
            if (primitive != null)
            {
                // Primitive descriptors are shared static objects, so the format filled in here
                // stays set for every later caller. Example: int? maps to Primitive(int), whose
                // format is IntegerFormat.
                if (primitive.Format == null)
                {
                    primitive.Format = mapFormats.get(primitive.ClassType);
                }
                PropertyEncoder enc = new PropertyEncoder();
                enc.Property = primitive;
                resultList.Add(enc);
                return resultList; //ESEGUO SOLO 1 LOOP DUE A PRIMITIVE! NASCE TRA CLASSI BATTEZZATE!
            }

            ISet<Property> properties = getListProperties(clazz, codingType);
            if (properties != null && properties.Count != 0)
            {
                IEnumerator<Property> it = properties.GetEnumerator();
                while (it.MoveNext())
                {
                    Property property = it.Current;
                    Encoder encoder = null;
                    // The first kind that applies wins: a format makes a leaf even when class,
                    // collection or map encoders are also set. A property with none of them is
                    // reported through throwException.
                    if (property.Format != null)
                    {
                        encoder = new PropertyEncoder();
                    }
                    else if (property.ClassEncoder != null)
                    {
                        encoder = new ClassEncoder();
                    }
                    else if (property.CollectionEncoder != null)
                    {
                        encoder = new CollectionEncoder();
                    }
                    else if (property.MapEncoder != null)
                    {
                        encoder = new MapEncoder();
                    }
                    else
                    {
                        LoggingException.throwException(string.Format("ENCODER UNDEFINED FOR FIELD {0} IN CLASS {1}", property, clazz.FullName), property, clazz.FullName);
                    }

                    if (encoder != null)
                    {
                        encoder.Property = property;
                        resultList.Add(encoder);
                        Type definitionClass = encoder.DefinitionClass;
                        // The recursion builds the nested encoder's children from its definition
                        // class and caches each level's properties along the way.
                        if (definitionClass != null)
                        {
                            IList<Encoder> listChildrenEncoders = getListEncoders(definitionClass, codingType);
                            encoder.ListChildren = listChildrenEncoders;
                        }
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Turns a field into a Property, or returns null to skip it. Static fields, fields with an
        /// order of 0 or less, and excluded fields are skipped silently. A field without the
        /// annotation raises an exception that the catch logs, so it is skipped too.
        /// </summary>
        private Property getProperty(Type clazz, FieldInfo parameter, int baseOrder, IMessageUtility codingType)
        {
            Property result = null;
            try
            {
                if (parameter.IsStatic)
                {
                    return null;
                }
                IEncoder encoderAnnotation = parameter.GetCustomAttribute<IEncoder>();
                IEncoder16 encoder16Annotation = parameter.GetCustomAttribute<IEncoder16>();
                IEncoderP encoderPAnnotation = parameter.GetCustomAttribute<IEncoderP>();
                result = new Property(clazz, parameter, baseOrder);
                // The coding type decides which of the three attribute kinds applies.
                result.Annotation = codingType.getEncoder(encoderAnnotation, encoder16Annotation, encoderPAnnotation);

                //SKIP UNNECESSARY
                if (result.Order <= 0)
                {
                    result = null;
                    return null;
                }
                if (result.Exclude)
                {
                    result = null;
                    return null;
                }

                //LOADING FOR USING FORMATENCODEDDECODED
                if (!result.HasAnnotation())
                {
                    throw new NullReferenceException("ANNOTATION IEncoding UNKNOW!");
                }

                // Only field types found in the format table get a format. Any other type leaves
                // the format null, which steers getListEncoders to a class, collection or map
                // encoder.
                BaseFormat format = mapFormats.get(parameter.FieldType);
                result.Format = format;
            }
            catch (Exception e)
            {
                LoggingException.exception(e);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returns the cached property set for a class under a coding type, collecting it through
        /// inspectClass on first use.
        /// </summary>
        private ISet<Property> getListProperties(Type thisClass, IMessageUtility codingType)
        {
            lock (this)
            {
                if (codingType == null)
                {
                    codingType = MessageUtilityFactory.DefaultMessageUtility;
                }
                ISet<Property> setProperties = null;
                ClassHashMapProperty mapProperty;
                lock (mapProperties)
                {
                    mapProperty = mapProperties[codingType.UUID];
                    if (mapProperty == null)
                    {
                        mapProperty = new ClassHashMapProperty();
                        mapProperties[codingType.UUID] = mapProperty;
                    }
                    setProperties = mapProperty.get(thisClass);
                    if (setProperties == null)
                    {
                        setProperties = new OrderSet<Property>();
                        inspectClass(setProperties, thisClass, codingType);
                        mapProperty.put(thisClass, setProperties);
                    }
                }
                return setProperties;
            }
        }

        /// <summary>
        /// Adds the class's fields, then recurses into its base class until it reaches Object.
        /// initialOrder is the number of properties already collected, so base-class fields are
        /// given a base order after the derived class's fields. Example: a derived class with 3
        /// kept fields passes 3 as the base order for its base class's fields.
        /// </summary>
        private void inspectClass(ISet<Property> result, Type thisClass, IMessageUtility codingType)
        {
            lock (this)
            {
                if (thisClass == typeof(object))
                {
                    return;
                }
                int initialOrder = result.Count;
                IEnumerator<FieldInfo> parameters = thisClass.GetRuntimeFields().GetEnumerator();
                while (parameters.MoveNext())
                {
                    FieldInfo parameter = parameters.Current;
                    Property property = getProperty(thisClass, parameter, initialOrder, codingType);

                    if (property != null)
                    {
                        result.Add(property);
                    }
                }
                Type superClass = thisClass.GetTypeInfo().BaseType;
                inspectClass(result, superClass, codingType);
            }
        }
    }
}
