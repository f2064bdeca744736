/*
 * Turns one header object into a single text line. The encoder tree calls back into this context
 * property by property. startEncoding clears the buffer, each useProperty call appends one encoded
 * field, and Output returns the joined text. Fields are separated by semicolons, with no separator
 * before the first. Before a field is written, any mask or size it derives from another member is
 * recomputed and stored back into that field. Reads and writes go through the base context's
 * getGetter/setSetter and its stack of current objects (peekThis, pushThis, popThis).
 */
using GalviNia.encode.annotation;
using GalviNia.encode.format;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorneLor.utility;

namespace GalviNia.encode
{
    public class EncodeContext<H, M> : BaseContext where H : Header<M, H> where M : Message<H, M>
    {
        /// <summary>
        /// Looks up per-type encoders; here it is used only to find the encoder of a nested object
        /// whose fields decide a mask.
        /// </summary>
        private readonly EncodingFactory _factory;
        /// <summary>
        /// The header being encoded; useHeader hands it out as the root object, and the log
        /// messages print it.
        /// </summary>
        private readonly H _input;
        /// <summary>
        /// Decides whether useProperty writes a ';' before the next field; it is true only until
        /// the first field has been written.
        /// </summary>
        private bool firstWrite;
        /// <summary>
        /// Accumulates the encoded text; startEncoding replaces it, so text from an earlier run is
        /// dropped.
        /// </summary>
        private AStringBuilder _output;


        public EncodeContext(H input, Logger logger) : base(logger)
        {
            _input = input;
            _output = new AStringBuilder();
            _factory = new EncodingFactory();
        }

        /// <returns> Encoded message </returns>
        public virtual string Output
        {
            get
            {
                return _output.ToString();
            }
        }

        public override bool Encoding
        {
            get
            {
                // Always true for this class, which marks the context as the encoding side.
                return true;
            }
        }

        public override void startEncoding()
        {
            base.startEncoding();
            EncoderLogger log = Logger;
            // The constructor leaves firstWrite false, so startEncoding must run before the first
            // useProperty, or the output would begin with ';'.
            firstWrite = true;
            _output = new AStringBuilder();
            log.info(string.Format("START ENCODING INPUT \"{0}\"...", _input), _input);
        }

        public override void endEncoding()
        {
            base.endEncoding();
            Logger.info(string.Format("ENCODING SUCCESS! OUTPUT \"{0}\"", _output), _output);
        }

        public override void errorEncoding()
        {
            base.errorEncoding();
            Logger log = null;
            log = Logger;
            log.error("ERRORS DURING ENCODING DUE PREVIOUS ERRORS!");
            // The partial output is also written to a separately created logger, which is flushed
            // at once.
            log = new Logger(2, "EncodeContextError");
            log.error(string.Format("ERRORS ENCODING CLASS {0} DUE ", _input.GetType().Name) + string.Format("ERRORS PARTIALLY ENCODED AS \"{0}\"", _output), _input.GetType().Name, _output);
            log.flush();
        }

        public override object useHeader(Type headerClass)
        {
            // Whatever header class is asked for, the root object returned is the input header.
            Logger.dummy("(useHeader) HEADER CLASS \"{0}\" HAS VALUE \"{1}\"", headerClass.FullName, _input);
            return _input;
        }

        /// <summary>
        /// Reads the property's current value through the base getter and casts it to T; a value of
        /// another type makes the cast throw InvalidCastException.
        /// </summary>
        private T getGetterProperty<T>(Property property, Type outputClass)
        {
            return (T) base.getGetter(property);
        }

        public override void useProperty(Property property)
        {
            // Filler properties produce no text at all, not even a separator.
            if (property.Annotation != null && property.Annotation.BinaryFiller)
            {
                return; //IGNORING EVALUATION OF THIS METHOD!
            }

            EncoderLogger log = Logger;
            // Derived values are stored first, so the getter below reads the freshly computed mask
            // or size rather than whatever the object held before.
            calculateMaskOf(property);
            calculateSizeOf(property);
            object value = getGetterProperty<object>(property, typeof(object));
            Variable thisVariable = peekThis();
            // The format receives the class of the current object as well as the value.
            string encoded = property.Format.encode(value, property, thisVariable.InstanceClass);
            log.dummy("(useProperty) PROPERTY \"{0}\" HAS VALUE \"{1}\" THAT ENCODED IS \"{2}\"", property, value, encoded);
            // Example: fields that encode to "A", null and "C" give "A;;C". A null result still
            // gets its separator, which leaves an empty field.
            if (!firstWrite)
            {
                _output.Append(";");
            }
            if (encoded != null)
            {
                _output.Append(encoded);
            }

            firstWrite = false;
        }

        public override void useChecksum(Property property)
        {
            Logger log = Logger;
            IChecksumEncoder checksum = property.ChecksumEncoder;
            // A checksum marked binary-only is not computed here, but the field is still written
            // below with whatever value it already holds.
            if (checksum != null && !checksum.OnlyBinary)
            {
                // The payload is the text written so far, taken before useProperty adds this
                // field's separator. The CRC therefore covers every earlier field but not the
                // checksum itself.
                string payload = _output.ToString();
                int? crc = property.ChecksumAlgorithm.calculate(payload);
                log.dummy("(useChecksum) CRC CALCULATION FOR TEXT \"{0}\" IS \"{1}\"", payload, crc);
                base.setSetter(property, crc); //STORING CRC CALCULATED FOR EVAL INSIDE EQUALS METHOD
            }
            useProperty(property); //MANAGING VIA COMMON PROPERTY-WAY
        }

        public override void useDataSize(Property property)
        {
            useProperty(property); //MANAGING VIA COMMON PROPERTY-WAY
        }

        /// <summary>
        /// Gives the nested object held by the property; nothing is written for it here.
        /// </summary>
        public override object useClass(Property property, Type definitionClass)
        {
            EncoderLogger log = Logger;
            object value = getGetterProperty<object>(property, typeof(object));
            log.dummy("(useClass) CLASS \"{0}\" HAS VALUE \"{1}\"", property, value);
            return value;
        }

        public override object iterateClass(Property property, Type definitionClass)
        {
            Logger log = Logger;
            Variable thisVariable = peekThis();
            // Only an iterable current object can supply elements; each call advances it with
            // next(), so successive calls return successive elements.
            if (thisVariable == null || !thisVariable.IterableType)
            {
                log.throwException("VARIABLE " + thisVariable + " WITH PROPERTY \"" + property + "\" MUST BE ITERABLE!", thisVariable == null ? null : thisVariable.ToString(), property.ToString());
            }
            object value = null;
            value = thisVariable.next();
            log.dummy("(iterateClass) ITERATE \"{0}\" HAS VALUE \"{1}\"", property, value);
            return value;
        }

        public override ICollection useCollection(Property property, Type collectionClass)
        {
            EncoderLogger log = Logger;
            // Collections and maps are returned as they are; nothing is written for the container
            // itself.
            ICollection value = getGetterProperty<ICollection>(property, typeof(ICollection));
            log.dummy("(useCollection) COLLECTION \"{0}\" HAS VALUE \"{1}\"", property, value);
            return value;
        }

        public override IDictionary useMap(Property property, Type mapClass)
        {
            EncoderLogger log = Logger;
            IDictionary value = getGetterProperty<IDictionary>(property, typeof(IDictionary));
            log.dummy("(useMap) MAP \"{0}\" HAS VALUE \"{1}\"", property, value);
            return value;
        }

        private bool hasFixMask(object mask)
        {
            bool result = mask != null;
            if (result)
            {
                if (mask is int?)
                {
                    int? tMask = (int?) mask;
                    result = tMask.GetValueOrDefault() == 0 ? !tMask.HasValue : true;
                }
                else if (mask is long?)
                {
                    long? tMask = (long?) mask;
                    result = tMask.GetValueOrDefault() == 0L ? !tMask.HasValue : true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Fills a mask field from the member named by MaskOf. A dictionary value gives the OR of
        /// its keys. Any other object gives one bit per non-empty field of its class encoder.
        /// Without a MaskOf name nothing is done.
        /// </summary>
        private void calculateMaskOf(Property property)
        {
            Logger log = Logger;
            string maskOf = property.MaskOf;
            if (string.ReferenceEquals(maskOf, null) || maskOf.Length == 0)
            {
                return;
            }
            object thisValue = base.getGetter(property);
            // The current object's mask is passed to the base getter along with the member name.
            long thisMask = peekThis().CurrentMask;
            object methodReturn = null;
            try
            {
                long fieldMask = 0;
                methodReturn = base.getGetter(maskOf, thisMask); //INVOCA VIA REFLEXION UN GET

                if (methodReturn != null)
                {
                    if (methodReturn is IDictionary)
                    {
                        IDictionary map = (IDictionary) methodReturn;
                        fieldMask = calculateMapMask(map);
                    }
                    else
                    {
                        Type encodingClass = methodReturn.GetType();
                        // A value whose class has no encoder cannot give a mask, so it is reported
                        // through throwException.
                        if (_factory.getMessageEncoder(encodingClass, MessageUtility) == null)
                        {
                            log.throwException("UNABLE TO LOAD MESSAGEENCODER \"" + maskOf + "\" " + string.Format("IN CLASS {0}", encodingClass.FullName), maskOf, encodingClass.FullName);
                        }
                        MessageEncoder messageEncoder = _factory.getMessageEncoder(methodReturn.GetType(), MessageUtility);
                        fieldMask = calculateClassMask(messageEncoder, methodReturn);
                    }
                }
                else
                {
                    log.dummy("CALCULATING MASK OF \"{0}\" FOUND NULL VALUE, DEFAULT MASK 0L APPLIED!", maskOf);
                }

                object crc = null;
                // A zero mask is stored as null rather than 0. Otherwise the value is boxed in the
                // property's type: a long for long?, an int cast for anything else. Example:
                // fieldMask 5 on an int? property stores 5.
                if (fieldMask != 0)
                {
                    crc = (property.Type == typeof(long?)) ? Activator.CreateInstance(property.Type, fieldMask) : Activator.CreateInstance(property.Type, (int) fieldMask);
                } 
                base.setSetter(property, crc); //STORING MASK CALCULATED
                log.dummy("NEW BITMASK VALUE {0} FOR PROPERTY \"{1}\" CALCULATED.", crc, property);
            }
            catch(Exception ex)
            {
                // Any exception raised in the block is logged and reported again through
                // throwException, along with the value the MaskOf member returned.
                log.exception(ex);
                log.throwException(string.Format("ERRORS CALCULATING MASK WITH MASKOF REFERENCING VALUE {0}!", methodReturn), methodReturn);
            }
        }

        /// <summary>
        /// Fills a size field with the element count of the collection named by SizeOf. A null
        /// collection stores null, and a value that is not a collection is reported through
        /// throwException.
        /// </summary>
        private void calculateSizeOf(Property property)
        {
            Logger log = Logger;
            string sizeOf = property.SizeOf;
            if (string.ReferenceEquals(sizeOf, null) || sizeOf.Length == 0)
            {
                return;
            }
            long thisMask = peekThis().CurrentMask;
            object methodReturn = null;
            try
            {
                long fieldSize = 0;
                methodReturn = base.getGetter(sizeOf, thisMask); //INVOCA VIA REFLEXION UN GET

                if (methodReturn != null)
                {
                    if (methodReturn is ICollection)
                    {
                        fieldSize = ((ICollection) methodReturn).Count;
                    }
                    else
                    {
                        log.throwException(string.Format("UNABLE TO CALCULATE SIZE OF CLASS \"{0}\" ", methodReturn.GetType().FullName) + string.Format("OF PROPERTY \"{0}\", CLASS MUST BE A COLLECTION!", sizeOf), methodReturn.GetType().FullName, sizeOf);
                    }
                }
                else
                {
                    log.dummy("CALCULATING SIZE OF \"{0}\" FOUND NULL VALUE, DEFAULT SIZE 0L APPLIED!", sizeOf);
                }

                object size = null;
                // As with masks, a count of zero is stored as null. Any other count is passed as
                // an int to the property type, e.g. 3 elements on an int? property store 3.
                if (fieldSize != 0)
                {
                    size = Activator.CreateInstance(property.Type, (int) fieldSize);
                }
                base.setSetter(property, size); //STORING NEW SIZE CALCULATED FOR EVAL INSIDE EQUALS METHOD
                log.dummy("NEW SIZE VALUE {0} FOR PROPERTY \"{1}\" CALCULATED.", size, property);
            }
            catch (Exception ex)
            {
                log.exception(ex);
                log.throwException(string.Format("ERRORS CALCULATING SIZE WITH SIZEOF REFERENCING VALUE {0}!", methodReturn), methodReturn);
            }
        }

        /// <summary>
        /// Sets a property flagged Now to the current local time. It is called only while computing
        /// a nested object's mask, before that object's fields are tested.
        /// </summary>
        private void calculateDateNow(Property property)
        {
            Logger log = Logger;
            if (!property.Now)
            {
                return;
            }

            try
            {
                DateTime date = DateTime.Now;
                base.setSetter(property, date); //STORING CURRENT DATE
                log.dummy("DATE NOW() {0} FOR PROPERTY \"{1}\" CALCULATED.", date, property);
            }
            catch (Exception ex)
            {
                log.exception(ex);
                log.throwException(string.Format("ERRORS CALCULATING NOW() ON PROPERTY {0}!", property), property);
            }
        }

        /// <summary>
        /// Builds a mask with one bit per child encoder of a nested object, in child order: bit i
        /// is set when the i-th field is non-empty. Example: children a = "x", b = null and c = a
        /// two-item list give bits 0 and 2, so 5. A missing encoder or child list gives 0.
        /// </summary>
        private long calculateClassMask(Encoder encoder, object maskOf)
        {
            if (encoder == null || encoder.ListChildren == null)
            {
                return 0;
            }
            Logger log = Logger;
            long calculatedMask = 0;
            object methodReturn = null;
            try
            {
                Variable maskOfThis = new Variable(maskOf);
                int i = 0;
                IEnumerator<Encoder> encoders = encoder.ListChildren.GetEnumerator();
                while (encoders.MoveNext())
                {
                    Property property = encoders.Current.Property;
                    if (property.MaskOf != null)
                    {
                        // The nested object is pushed as the current object so its own derived
                        // fields are computed against it, then popped so the outer object is
                        // current again.
                        Variable currentThis = new Variable(maskOf);
                        pushThis(currentThis);
                        log.dummy("ATTEMPTING TO CALCULATE BEFORE MASKOF \"{0}\"..", property);
                        calculateMaskOf(property);
                        popThis();
                    }
                    if (property.SizeOf != null)
                    {
                        Variable currentThis = new Variable(maskOf);
                        pushThis(currentThis);
                        log.dummy("ATTEMPTING TO CALCULATE BEFORE SIZEOF \"{0}\"..", property);
                        calculateSizeOf(property);
                        popThis();
                    }
                    if (property.Now)
                    {
                        Variable currentThis = new Variable(maskOf);
                        pushThis(currentThis);
                        log.dummy("ATTEMPTING TO CALCULATE NOW() OF \"{0}\"..", property);
                        calculateDateNow(property);
                        popThis();
                    }

                    // The derived fields were filled in before this read. A mask or size of zero,
                    // stored as null, therefore counts as empty here.
                    string fieldToVerify = property.PropertyName;
                    object valueInObject = maskOfThis.getGetter(fieldToVerify);

                    if (!isEmpty(valueInObject))
                    {
                        // The bit follows the child's position i in the list, and empty fields
                        // still take up a position, so the mask layout follows the order of
                        // ListChildren.
                        long bitToMask = (long) Math.Pow(2, i);
                        calculatedMask |= bitToMask;
                        log.dummy("ADDING PROPERTY \"{0}\" WITH BITMASK {1} TO CALCULATE BITMAK OF \"{2}\"", property, bitToMask, maskOf);
                    }
                    ++i;
                }
            }
            catch (Exception ex)
            {
                log.exception(ex);
                log.throwException("ERRORS CALCULATING MASK FOR CLASS WITH " + string.Format("KEY CLASS {0}!", methodReturn == null ? "(null)" : methodReturn.GetType().FullName), methodReturn == null ? "(null)" : methodReturn.GetType().FullName);
            }

            return calculatedMask;
        }

        /// <summary>
        /// Only null and collections or dictionaries with no entries are empty; 0, false and an
        /// empty string all count as present.
        /// </summary>
        private bool isEmpty(object value)
        {
            if (value == null)
            {
                return true;
            }

            bool result = false;
            if (value is ICollection)
            {
                result = ((ICollection) value).Count == 0;
            }
            else if (value is IDictionary)
            {
                result = ((IDictionary) value).Count == 0;
            }
            return result;
        }

        /// <summary>
        /// ORs every key of the map into one mask, so keys act as bit values: keys 1 and 4 give 5.
        /// Keys must be boxed int values, because any other key type makes the cast fail, and that
        /// failure is logged and reported through throwException. A null or empty map gives 0.
        /// </summary>
        private long calculateMapMask(IDictionary map)
        {
            if (map == null || map.Count == 0)
            {
                return 0;
            }
            Logger log = Logger;
            long calculatedMask = 0;
            object methodReturn = null;
            try
            {
                IEnumerator maskOf = map.Keys.GetEnumerator();
                while (maskOf.MoveNext())
                {
                    object key = maskOf.Current;
                    calculatedMask |= (int) key;
                    log.dummy("ADDING KEY WITH BITMASK {0} TO CALCULATE BITMAK OF MAP \"{1}\"", key, map);
                }
            }
            catch (Exception ex)
            {
                log.exception(ex);
                log.throwException(string.Format("ERRORS CALCULATING MASK FOR MAP WITH KEY CLASS {0}!", methodReturn), methodReturn == null ? "(null)" : methodReturn.GetType().FullName);
            }

            return calculatedMask;
        }

        public override void useMapEntry(Property property, long? mask, object value)
        {
        }

        /// <summary>
        /// Returns the map's values in the dictionary's enumeration order and drops the keys; a
        /// null map is reported through throwException.
        /// </summary>
        public override ICollection useMapValues(Property property)
        {
            Logger log = Logger;
            IDictionary value = getGetterProperty<IDictionary>(property, typeof(IDictionary));
            IList fieldsEncoded = new List<object>();
            if (value != null)
            {
                log.dummy("(useMapValues) MAP \"{0}\" HAS SIZE \"{1}\"", property, value.Count);
                foreach (object fieldAndValue in value)
                {
                    fieldsEncoded.Add(((DictionaryEntry) fieldAndValue).Value);
                }
            }
            else
            {
                log.throwException(string.Format("(useMapValues) MAP \"{0}\" IS NULL!", property), property);
            }
            return fieldsEncoded;
        }
    }
}
