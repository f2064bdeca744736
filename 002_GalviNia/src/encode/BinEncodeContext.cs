/*
 * Encodes a header and its message into bytes, acting as the writing side of the context that the
 * encoders drive: each useProperty call appends the encoded bytes of one property to output in
 * visit order. Before a property is written, its MaskOf and SizeOf rules recompute it from the
 * value they refer to, so bitmasks and counts follow the current data. Containers are not created
 * but read from the input through getGetter. useChecksum and useDataSize derive their values from
 * the bytes already written. startEncoding has to run first, because it resets the buffer.
 */
using GalviNia.logger;
using GalviNia.message;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GalviNia.encode {

	public class BinEncodeContext<H, M> : BaseContext where H: Header<M, H> where M: Message<H, M>  {
		/// <summary>
		/// Supplies the encoders whose child order defines the bit positions in calculateClassMask.
		/// </summary>
		private readonly EncodingFactory factory;
		private readonly H input;
		private bool firstWrite;
		/// <summary>
		/// Bytes written so far; useChecksum and useDataSize read it partway through encoding.
		/// </summary>
		private List<byte> output;

		public BinEncodeContext (H input, Logger logger): base(logger) {
			this.input = input;
			this.output = new List<byte>();
			this.factory = new EncodingFactory();
		}

		public virtual byte[] Output {
			get {
				// Returns a new array copy on each call, so callers cannot change the buffer.
				return output.ToArray();
			}
		}

		public override bool Encoding {
			get {
				return true;
			}
		}

		public override void startEncoding () {
			base.startEncoding ();
			Logger logger = this.Logger;
			this.firstWrite = true;
			// A new buffer on each start lets the context be reused for another encode.
			this.output = new List<byte>();
			logger.info (string.Format("START ENCODING INPUT \"{0}\"...", this.input), this.input);
		}

		public override void endEncoding () {
			base.endEncoding ();
			this.Logger.info (string.Format("ENCODING SUCCESS! OUTPUT \"{0}\"", this.output), this.output);
		}

		public override void errorEncoding () {
			base.errorEncoding ();
			Logger logger = null;
			logger = this.Logger;
			logger.error ("ERRORS DURING ENCODING DUE PREVIOUS ERRORS!");
			// After the normal log, a separate logger records the input class and the partial
			// output and is flushed immediately.
			logger = new Logger (2, "EncodeContextError");
			logger.error (string.Format("ERRORS ENCODING CLASS {0} DUE ", this.input.GetType().Name) + 
				string.Format("ERRORS PARTIALLY ENCODED AS \"{0}\"", this.output)
				, this.input.GetType().Name, this.output);
			logger.flush ();
		}

		public override object useHeader (Type headerClass) {
			Logger logger = this.Logger;
			logger.dummy("(useHeader) HEADER CLASS \"{0}\" HAS VALUE \"{1}\"", headerClass.FullName, this.input);
			// Encoding works on the existing header, so the input itself is returned instead of a
			// new instance.
			return this.input;
		}

		private T getGetterProperty<T> (Property property, Type outputClass) {			
			return (T) this.getGetter (property);
		}

		public override void useProperty (Property property) {
			Logger logger = this.Logger;
			// Derived values are computed first, so the bytes below reflect the current mask and
			// size rather than whatever was stored before.
			this.calculateMaskOf (property);
			this.calculateSizeOf (property);

			byte[] bytes = null;
			// A filler with a positive MaxByteSize writes that many zero bytes without reading the
			// property.
			if(property.Annotation != null && property.Annotation.BinaryFiller && property.MaxByteSize > 0) {
				bytes = new byte[property.MaxByteSize];
			}else{
				object getter = this.getGetterProperty<object> (property, typeof(object));
				Variable variable = this.peekThis ();
				bytes = property.Format.encodeBytes (getter, property, variable.InstanceClass);
				logger.dummy(string.Format("(useProperty) PROPERTY \"{0}\" HAS VALUE", property) + 
					string.Format(" \"{0}\" THAT ENCODED IS \"{1}\"", getter, bytes), property, getter, bytes);
			}		
			// A null encoding still takes up its fixed size as zero bytes; a variable-length type
			// with a MaxByteSize writes one zero byte, and otherwise nothing is written.
			if(bytes == null) {
				int size = IDeviceType.getSizeOf (property.DeviceType);
				if(size == 0 && property.MaxByteSize > 0) size = 1;
				if(size > 0) bytes = new byte[size];
			} 
			if (bytes != null) this.output.AddRange (bytes);
			this.firstWrite = false;
		}

		public override void useChecksum (Property property) {
			Logger logger = this.Logger;
			byte[] array = this.output.ToArray ();
			// The checksum covers every byte written before this field, so it must be visited
			// after all the fields it covers.
			int? num = property.ChecksumAlgorithm.calculate(array);
			logger.dummy (string.Format("(useChecksum) CRC CALCULATION FOR TEXT \"{0}\" IS \"{1}\"", array, num), array, num);
			// The result is stored in the property and then encoded through useProperty like any
			// other value.
			this.setSetter (property, num);
			this.useProperty (property);
		}

		public override void useDataSize (Property property) {
			Logger logger = this.Logger;
			byte[] array = this.output.ToArray ();
			// The size is the byte count so far minus 26, so after 40 bytes the field holds 14; it
			// is then written through useProperty.
			int num = this.output.Count - 26;
			logger.dummy (string.Format("(dataSize) DataSize CALCULATION FOR TEXT \"{0}\" IS \"{1}\"", array, num), array, num);
			this.setSetter (property, num);
			this.useProperty (property);
		}

		public override object useClass (Property property, Type definitionClass) {
			Logger logger = this.Logger;
			// Returns the existing value of the property, so the caller descends into that object.
			object obj = this.getGetterProperty<object>(property, typeof(object));
			logger.dummy(string.Format("(useClass) CLASS \"{0}\" HAS VALUE \"{1}\"", property, obj), property, obj);
			return obj;
		}

		public override object iterateClass (Property property, Type definitionClass)
		{
			Logger logger = this.Logger;
			Variable variable = this.peekThis();
			// The top of the stack must be iterable; each call advances it with next() and returns
			// the element.
			if(variable == null || !variable.IterableType) {
				logger.throwException(string.Format("VARIABLE {0} WITH PROPERTY \"{1}\" ", variable, property) + 
					"MUST BE ITERABLE!", variable.ToString(), property.ToString());
			}
			object obj = null;
			obj = variable.next();
			logger.dummy(string.Format("(iterateClass) ITERATE \"{0}\" HAS VALUE \"{1}\"", property, obj), property, obj);
			return obj;
		}

		public override ICollection useCollection (Property property, Type collectionClass) {
			Logger logger = this.Logger;
			ICollection collectionGetter = this.getGetterProperty<ICollection>(property, typeof(ICollection));
			logger.dummy(string.Format("(useCollection) COLLECTION \"{0}\" HAS VALUE \"{1}\"", property, collectionGetter), property, collectionGetter);
			return collectionGetter;
		}

		public override IDictionary useMap (Property property, Type mapClass) {
			Logger logger = this.Logger;
			IDictionary mapGetter = this.getGetterProperty<IDictionary>(property, typeof(IDictionary));
			logger.dummy(string.Format("(useMap) MAP \"{0}\" HAS VALUE \"{1}\"", property, mapGetter), property, mapGetter);
			return mapGetter;
		}

		/// <summary>
		/// True only for a non-zero int? or long?; null and any other type count as having no fixed
		/// mask.
		/// </summary>
		private bool hasFixMask(object mask) {
			bool flag = mask != null;
			if (flag)
			{
				if (mask is int?)
				{
					int? num = (int?) mask;
					int? num2 = 0;
					flag = num != num2;
				}
				else if (mask is long?)
				{
					long? num3 = (long?) mask;
					long? num4 = 0L;
					flag = num3 != num4;
				}
				else
				{
					flag = false;
				}
			}
			return flag;
		}

		private void calculateMaskOf (Property property) {
			Logger logger = this.Logger;
			string maskOf = property.MaskOf;
			// Properties without MaskOf keep their current value.
			if (maskOf == null || maskOf.Length == 0) return;
			object getter = this.getGetter(property);
			long? sampleMask = this.peekThis().CurrentMask;
			object sampleObject = null;
			try
			{
				long totalMask = 0L;
				// The referenced value is read using the current mask of the top stack entry.
				sampleObject = this.getGetter(maskOf, sampleMask);
				if (sampleObject != null) {
					// A dictionary's mask is the OR of its keys; any other object gets one bit per
					// non-empty child, using the encoder for its class.
					if (sampleObject is IDictionary) {
						IDictionary map = (IDictionary)sampleObject;
						totalMask = this.calculateMapMask(map);
					} else {
						Type sampleClass = sampleObject.GetType();
						if(this.factory.getMessageEncoder(sampleClass, this.MessageUtility)==null) {
							logger.throwException(string.Format("UNABLE TO LOAD MESSAGEENCODER \"{0}\" ", maskOf) + 
								string.Format("IN CLASS {0}", sampleClass.FullName)
								, maskOf, sampleClass.FullName);
						}
						MessageEncoder encoder = this.factory.getMessageEncoder (sampleObject.GetType(), this.MessageUtility);
						totalMask = this.calculateClassMask(encoder, sampleObject);
					}								
				}else {
					logger.dummy(string.Format("CALCULATING MASK OF \"{0}\" FOUND NULL VALUE, DEFAULT MASK 0L APPLIED!", maskOf), maskOf);
				}
				object maskProperty = null;
				// A zero mask is stored as null rather than 0; otherwise the value is created as
				// long? or int? to match the property type.
				if(totalMask!=0L) {
					maskProperty = property.Type == typeof(long?) ?
					Activator.CreateInstance(property.Type, totalMask) :
					Activator.CreateInstance(property.Type, (int)totalMask);
				}
				this.setSetter (property, maskProperty);
				logger.dummy(string.Format("NEW BITMASK VALUE {0} FOR PROPERTY \"{1}\" CALCULATED.", maskProperty, property), maskProperty, property);
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("ERRORS CALCULATING MASK WITH MASKOF REFERENCING VALUE {0}!", sampleObject), sampleObject);
			}
		}

		private void calculateSizeOf (Property property) {
			Logger logger = this.Logger;
			string sizeOf = property.SizeOf;
			if (sizeOf == null || sizeOf.Length == 0) return;
			long? sampleMask = this.peekThis().CurrentMask;
			object sampleObject = null;
			try
			{
				long totalSize = 0L;
				sampleObject = this.getGetter(sizeOf, sampleMask);
				if (sampleObject != null) {
					// Only collections have a size; the count is stored in the property's type, or
					// as null when it is zero, and any other type is rejected.
					if (sampleObject is ICollection) {
						ICollection collection = (ICollection) sampleObject;
						totalSize = collection.Count;
					} else {
						logger.throwException(string.Format("UNABLE TO CALCULATE SIZE OF CLASS \"{0}\" ", sampleObject.GetType().FullName) + 
							string.Format("OF PROPERTY \"{0}\", CLASS MUST BE A COLLECTION!", sizeOf), sampleObject.GetType().FullName, sizeOf);
					}
				}else {
					logger.dummy(string.Format("CALCULATING SIZE OF \"{0}\" FOUND NULL VALUE, DEFAULT SIZE 0L APPLIED!", sizeOf), sizeOf);
				}
				object propertySize = null;
				if(totalSize!=0L) {
					propertySize = Activator.CreateInstance(property.Type, (int) totalSize);
				}									
				this.setSetter (property, propertySize);
				logger.dummy(string.Format("NEW SIZE VALUE {0} FOR PROPERTY \"{1}\" CALCULATED.", propertySize, property), propertySize, property);
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("ERRORS CALCULATING SIZE WITH SIZEOF REFERENCING VALUE {0}!", sampleObject), sampleObject);
			}
		}

		private void calculateDateNow (Property property) {
			Logger logger = this.Logger;
			// Only properties marked Now receive the current local time.
			if(!property.Now) {
				return;
			}
			try {
				DateTime date = DateTime.Now;
				this.setSetter (property, date);
				logger.dummy(string.Format("DATE NOW() {0} FOR PROPERTY \"{1}\" CALCULATED.", date, property), date, property);
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("ERRORS CALCULATING NOW() ON PROPERTY {0}!", property), property);
			}
		}

		private long calculateClassMask (Encoder encoder, object maskOf) {
			if (encoder == null || encoder.ListChildren == null) return 0L;
			Logger logger = this.Logger;
			long totalMask = 0L;
			object sampleObject = null;
			try
			{
				// instanceClass reads the child values; each derived rule pushes its own Variable
				// so that getGetter and setSetter act on the child object, and popping it restores
				// the stack.
				Variable instanceClass = new Variable(maskOf);
				int iterate=0;
				foreach(Encoder childEncoder in encoder.ListChildren) {
					Property childProperty = childEncoder.Property;
					// Child derived values are computed before the emptiness test, so a child's
					// own mask or size is up to date when its bit is decided.
					if(childProperty.MaskOf != null) {
						Variable newRootStack = new Variable(maskOf);
						this.pushThis(newRootStack);
						logger.dummy(string.Format("ATTEMPTING TO CALCULATE BEFORE MASKOF \"{0}\"..", childProperty), childProperty);
						this.calculateMaskOf(childProperty);
						this.popThis();
					}
					if(childProperty.SizeOf != null) {
						Variable newRootStack = new Variable(maskOf);
						this.pushThis(newRootStack);
						logger.dummy(string.Format("ATTEMPTING TO CALCULATE BEFORE SIZEOF \"{0}\"..", childProperty), childProperty);
						this.calculateSizeOf(childProperty);
						this.popThis();
					}
					if(childProperty.Now) {
						Variable newRootStack = new Variable(maskOf);
						this.pushThis(newRootStack);
						logger.dummy(string.Format("ATTEMPTING TO CALCULATE NOW() OF \"{0}\"..", childProperty), childProperty);
						this.calculateDateNow(childProperty);
						this.popThis();
					}
					string propertyName = childProperty.PropertyName;
					object objectMask = instanceClass.getGetter(propertyName);
					if(!isEmpty(objectMask)) {
						// The bit position is the child's index among all children, empty ones
						// included: with children a, b and c and only b empty, the mask is 1 | 4 =
						// 5.
						long bitmask = (long) System.Math.Pow(2, iterate);
						totalMask |= bitmask;										
						logger.dummy(string.Format("ADDING PROPERTY \"{0}\" WITH BITMASK ", childProperty) +
							string.Format("{0} TO CALCULATE BITMAK OF \"{1}\"", bitmask, maskOf), childProperty, bitmask, maskOf);
					}
					iterate++;
				}
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException("ERRORS CALCULATING MASK FOR CLASS WITH " + 
					string.Format("KEY CLASS {0}!", (sampleObject == null ? "(null)" : sampleObject.GetType().FullName)) , 
					(sampleObject == null ? "(null)" : sampleObject.GetType().FullName));
			}
			return totalMask;
		}

		/// <summary>
		/// Only null, an empty collection or an empty dictionary counts as empty; a zero number or
		/// an empty string counts as set.
		/// </summary>
		private bool isEmpty(object value) {
			if (value == null) return true;
			bool flag = false;
			if (value is ICollection) {
				flag = ((ICollection) value).Count == 0;
			} else if (value is IDictionary) {
				flag = ((ICollection) ((IDictionary) value)).Count == 0;
			}
			return flag;
		}

		private long calculateMapMask (IDictionary map) {
			if (map == null || map.Count == 0) return 0L;
			Logger logger = this.Logger;
			long totalMask = 0L;
			object sampleObject = null;
			try
			{
				IEnumerator enumerator = map.Keys.GetEnumerator();
				while(enumerator.MoveNext()) {
					var key = enumerator.Current;
					// Keys are ORed as int flags, so keys 1 and 4 give 5; a key that does not
					// unbox to int is reported by the catch.
					totalMask |= (int) key;
					logger.dummy(string.Format("ADDING KEY WITH BITMASK {0} TO CALCULATE BITMAK OF MAP \"{1}\"", key, map), key, map);
				}
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException("ERRORS CALCULATING MASK FOR MAP WITH KEY CLASS %s!", (sampleObject == null ? "(null)" : sampleObject.GetType().FullName));
			}
			return totalMask;
		}

		/// <summary>
		/// Encoding writes map values through useMapValues, so nothing is done per entry.
		/// </summary>
		public override void useMapEntry (Property property, long? mask, object value) {
		}

		public override ICollection useMapValues (Property property) {
			Logger logger = this.Logger;
			IDictionary dictionary = this.getGetterProperty<IDictionary>(property, typeof(IDictionary));
			IList list = new List<object>();
			if (dictionary != null) {
				logger.dummy(string.Format("(useMapValues) MAP \"{0}\" HAS SIZE \"{1}\"", property, dictionary.Count), property, dictionary.Count);
				// Values are collected in the dictionary's own enumeration order, which is the
				// order in which they are written; a null map is rejected.
				foreach(var key in dictionary) {
					list.Add(((DictionaryEntry) key).Value);
				}
			} else {
				logger.throwException(string.Format("(useMapValues) MAP \"{0}\" IS NULL!", property), property);
			}
			return list;
		}
	}
}
