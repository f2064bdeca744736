/*
 * Decodes a byte array into a header and its message, acting as the reading side of the context
 * that the encoders drive. startEncoding resets the read cursor, and useHeader creates the header.
 * Each later use* call either creates an empty container and stores it through setSetter, or reads
 * the next bytes at beginIndex and decodes them through the property's format. The readers share
 * beginIndex as their only cursor, so properties have to be visited in wire order. endEncoding
 * links the message back to its header, while errorEncoding logs the partial result and then
 * discards it.
 */
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.tcp;
using GalviNia.utility;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GalviNia.encode {

	public class BinDecodeContext<H, M> : BaseContext where H: Header<M, H> where M: Message<H, M>  {
		/// <summary>
		/// Whole encoded message; only read from, starting at beginIndex, and never modified.
		/// </summary>
		private readonly byte[] input;		
		/// <summary>
		/// Read cursor into input; each reader advances it by the number of bytes it consumed.
		/// </summary>
		private int beginIndex;
		private bool currentTxtBuggieVersion;
		private bool forcefullyDecode;
		/// <summary>
		/// Header created by useHeader and filled as properties are decoded; reset to default on
		/// start and on error.
		/// </summary>
		private H output;
		/// <summary>
		/// Scratch buffers keyed by byte count, so properties of the same size share one array that
		/// is overwritten on each read.
		/// </summary>
		private HashMap<int, byte[]> mapBytes;

		public BinDecodeContext (byte[] input, Logger logger) : base (logger) {
			this.input = input;
			this.beginIndex = 0;
			this.forcefullyDecode = false;
			this.currentTxtBuggieVersion = false;
			this.mapBytes = new HashMap<int, byte[]>();
		}

		public virtual H Output {
			get {
				return output;
			}
		}

		public override bool Encoding {
			get {
				return false;
			}
		}

		/// <summary>
		/// When true, readers that find the cursor out of range return silently instead of
		/// throwing, leaving the remaining properties unset.
		/// </summary>
		public virtual bool ForcefullyDecode {
			get {
				return forcefullyDecode;
			}
			set {
				this.forcefullyDecode = value;
			}
		}

		public override void startEncoding () {
			base.startEncoding ();
			Logger logger = this.Logger;
			// Resetting the cursor and the output lets the same context decode its input again
			// from the start.
			this.beginIndex = 0;
			this.output = default(H);
			logger.info (string.Format("START DECODING INPUT \"{0}\"...", this.input), this.input);
		}

		public override void endEncoding () {
			Logger logger = this.Logger;
			base.endEncoding ();
			// Points the decoded message back at its header, so the two are linked both ways
			// before the result is handed out.
			if ((this.output.Message) != null) this.output.Message.header = (this.output);
			logger.info (string.Format("DECODING SUCCESS! OUTPUT \"{0}\"", this.output), this.output);
		}

		public override void errorEncoding () {
			base.errorEncoding ();
			string headerName=null, bName=null;
			if (this.output != null) {
				headerName = this.output.GetType ().Name;
				if (this.output.Message != null) {
					bName = this.output.Message.GetType ().Name;
				}
			}
			// A separate logger records the input and the partially decoded type names and is
			// flushed at once, so this information survives even though the output is dropped
			// below.
			Logger newLogger = new Logger (2, "DecodeContextError");
			newLogger.error (string.Format("ERRORS DECODING TEXT \"{0}\" DUE ", this.input)
				+ string.Format("ERRORS PARTIALLY DECODED AS HEADER {0} WITH MESSAGE {1}", headerName, bName), this.input, headerName, bName);
			newLogger.flush ();

			Logger logger = this.Logger;
			if (this.output != null) {
				// Clearing both parts makes Output return default after a failed decode, so
				// callers never receive a half-filled header.
				this.output.Message = default(M);
				this.output = default(H);
			}
			logger.error ("ERRORS DURING DECODING DUE PREVIOUS ERRORS!");
		}

		public override object useHeader (Type headerClass) {
			Logger logger = this.Logger;
			object obj = null;
			try
			{
				// Needs a public parameterless constructor; a failure here is caught below and
				// reported with the class name.
				obj = System.Activator.CreateInstance(headerClass);

				if (obj == null)
				{
					logger.throwException("CANNOT CREATE HEADER OF CLASS!", typeof(TcpHeader).FullName);
				}
				if (obj is Header<M, H>)
				{
					this.output = (H) obj;
				}
				else
				{
						logger.throwException(string.Format ("HEADER CLASS MISMATCH! FOUND {0}", obj.GetType ().FullName) + 
					string.Format (" REQUIRED {0}", typeof(TcpHeader).FullName), obj.GetType ().FullName, typeof(TcpHeader).FullName);
				}
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("HEADER CLASS {0} MISMATCHING. REVIEW DEFAULT CONSTRUCTOR!", headerClass.FullName), headerClass.FullName);
			}
			logger.dummy("(useHeader) HEADER CLASS \"{0}\" HAS VALUE \"{1}\"", headerClass.FullName, obj);
			return obj;
		}

		public override void useProperty (Property property) {
			Logger logger = this.Logger;
			int dataInputLength = this.input.Length;

			if (this.beginIndex > dataInputLength) {
				// In forced mode, a cursor past the end skips this property and leaves it unset.
				if (this.forcefullyDecode) return;
				logger.throwException (string.Format ("TRYING TO USING PROPERTY {0} ", property) + 
					string.Format ("WITH MESSAGE \"{0}\" WHERE LENGTH=START INDEX!", this.input),property.ToString(), this.input);
			}
			// Filler properties carry no value: the cursor jumps over MaxByteSize bytes and
			// nothing is decoded or set; with a MaxByteSize of zero or less nothing is skipped.
			if(property.Annotation != null && property.Annotation.BinaryFiller) {
				if(property.MaxByteSize > 0) this.beginIndex += property.MaxByteSize;
				return;
			}

			// Fixed-size device types give their size directly; a size of zero marks a
			// zero-terminated string, whose length is measured from the cursor by GetStringLength.
			int byteSize = IDeviceType.getSizeOf (property.DeviceType) == 0 ? this.GetStringLength () : IDeviceType.getSizeOf (property.DeviceType);
			// If the size is still zero, the property takes the whole input length as its size.
			if (byteSize == 0) byteSize = dataInputLength; //FOR ALL VARIANT LENGTH
			// The cached buffer for this size is reused; a missing entry is treated as null, and a
			// new array is made and stored for later properties of the same size.
			byte[] valueBytes = this.mapBytes[byteSize]; //OPTIMIZATION
			if(valueBytes == null) {
				valueBytes = new byte[byteSize];
				this.mapBytes[byteSize] = valueBytes;
			}
			try
			{
				System.Array.Copy(this.input, this.beginIndex, valueBytes, 0, byteSize);
			}
			catch (System.Exception ex) 
			{
				var m = ex.Data;
			}
			// The cursor moves past the bytes just consumed, so the next property starts right
			// after this one.
			this.beginIndex += byteSize;

			Variable variable = this.peekThis ();
			// Decoding is delegated to the property's format, with the class of the object on top
			// of the variable stack as context.
			object value = property.Format.decodeBytes (valueBytes, property, variable.InstanceClass);

			int bits = property.Bits;
			// A positive bit count keeps only the low bits: for 12 bits the mask is 2^12 - 1 =
			// 4095, so a decoded 0x1FFF becomes 0x0FFF.
			if (bits > 0) {
				// For JniDependentBits properties, the bit count from MessageUtility replaces the
				// property's own count when it is positive.
				if (property.JniDependentBits && this.MessageUtility != null && this.MessageUtility.Bits > 0) bits = (int) this.MessageUtility.Bits;
				long mask = ((long) System.Math.Pow(2, bits)) - 1;
				try
				{
					// Unboxing to long fails for other boxed types; the int path is tried next,
					// and if that also fails the value is stored unmasked.
					value = ((long) value) & mask;
				} 
				catch(Exception ex) 
				{
					try
					{
						value = ((int) value) & ((int) mask);
					} 
					catch(Exception ex2) {}
				}
			}
			this.setSetter(property, value);
			logger.dummy("(useProperty) PROPERTY \"{0}\" HAS VALUE \"{1}\" THAT DECODED IS \"{2}\"", property, valueBytes, value);
		}

		/// <summary>
		/// Returns the distance from the cursor to the next zero byte plus one, so the terminator
		/// is consumed with the string: for bytes 41 42 00 at the cursor the length is 3.
		/// </summary>
		private int GetStringLength() { //STRINGS TERMINATE WITH \0 LENGTH IS UNKNOW
			return System.Array.IndexOf<byte>(this.input, (byte) 0, this.beginIndex) - this.beginIndex + 1; //ADD 1 TO EXTRACT \0
		}

		public override void useChecksum (Property property) {
			Logger logger = this.Logger;
			int num = this.input.Length;

			// Unlike useProperty, a cursor exactly at the end already counts as out of range here.
			if (this.beginIndex >= num) {
				if (this.forcefullyDecode) return;
				logger.throwException ("TRYING TO USING PROPERTY FOR CHECKSUMMING" + 
				string.Format(" {0} WITH MESSAGE LENGTH=START INDEX!", property),property.ToString());
			}
			int size = IDeviceType.getSizeOf (property.DeviceType);
			// The checksum covers the whole input except its trailing size bytes, whatever the
			// cursor position: for a 20-byte input and a 4-byte field, bytes 0 to 15 are checked.
			byte[] valueCalculate = new byte[this.input.Length - size];
			System.Array.Copy (this.input, 0, valueCalculate, 0, this.input.Length - size);			
			int? calculatedCrc = property.ChecksumAlgorithm.calculate(valueCalculate);
			logger.dummy ("(useChecksum) CRC CALCULATION FOR TEXT \"{0}\" IS \"{1}\"",valueCalculate, calculatedCrc);
			byte[] valueFound = new byte[size];
			System.Array.Copy (this.input, this.input.Length - size, valueFound, 0, size);
			byte[] valueInverted = new byte[size];
			System.Array.Copy (valueFound, 0, valueInverted, 0, size);			
			//IF BIG ENDIAN INVERT BYTES
			if (!BitConverter.IsLittleEndian) System.Array.Reverse(valueInverted);
			// The trailing bytes, reversed on big-endian machines, are read as a little-endian
			// 32-bit integer and compared with the calculated value; a null calculation never
			// matches.
			if (!BitConverter.ToInt32 (valueInverted, 0).Equals(calculatedCrc)) {
				logger.dummy ("(useChecksum) COMPARATION CRC \"{0}\" AND \"{1}\" FAILURE!", valueFound, calculatedCrc);
				logger.throwException ("CHECKSUMMING ERROR. FOUND \"{0}\" BUT REQUIRED \"{1}\" FOR INPUT \"{2}\"", valueFound, calculatedCrc, valueCalculate);
			}
			logger.dummy ("(useChecksum) COMPARATION CRC \"{0}\" AND \"{1}\" SUCCESS.", valueFound, calculatedCrc);

			Variable variable = this.peekThis ();
			// The stored checksum is decoded from its original byte order and set like any other
			// property.
			object value = property.Format.decodeBytes (valueFound, property, variable.InstanceClass);
			this.setSetter(property, value);
		}

		public override void useDataSize (Property property) {
			// A data-size field is decoded as a plain property, with no check against the actual
			// length.
			this.useProperty(property);
		}

		public override object useClass (Property property, Type definitionClass) {
			Logger logger = this.Logger;
			object obj = null;
			try
			{
				// Creates a fresh instance through the parameterless constructor and stores it in
				// the property before its own fields are read.
				obj = Activator.CreateInstance(definitionClass);
				this.setSetter(property, obj);
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("UNABLE TO STORE CLASS {0} IN FIELD {1}", definitionClass.FullName, property), definitionClass.FullName, property.ToString());
			}
			logger.dummy("(useClass) CLASS \"{0}\" HAS VALUE \"{1}\"", property, obj);
			return obj;
		}

		public override object iterateClass (Property property, Type definitionClass)
		{
			Logger logger = this.Logger;
			// Each iteration creates and stores a new element, the same way useClass does.
			object obj = this.useClass(property, definitionClass);
			logger.dummy("(iterateClass) ITERATE \"{0}\" HAS VALUE \"{1}\"", property, obj);
			return obj;
		}

		public override ICollection useCollection (Property property, Type collectionClass) {
			Logger logger = this.Logger;
			ICollection obj = null;
			try
			{
				// The empty collection is stored first, so that items decoded later can be added
				// to it.
				obj = (ICollection) Activator.CreateInstance(collectionClass);
				this.setSetter(property, obj);
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("UNABLE TO STORE COLLECTION {0} ", collectionClass.FullName) + 
					string.Format("IN FIELD \"{0}\"", property), collectionClass.FullName, property.ToString());
			}
			logger.dummy ("(useCollection) COLLECTION \"{0}\" HAS VALUE \"{1}\"", property, obj);
			return obj;
		}

		public override IDictionary useMap (Property property, Type mapClass) {
			Logger logger = this.Logger;
			IDictionary obj = null;
			try
			{
				// An empty dictionary is stored; its entries arrive later through useMapEntry.
				obj = (IDictionary) Activator.CreateInstance(mapClass);
				this.setSetter(property, obj);
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("UNABLE TO STORE MAP {0} IN FIELD \"{1}\"", mapClass.FullName, property), mapClass.FullName, property.ToString());
			}
			logger.dummy("(useMap) MAP \"{0}\" HAS VALUE \"{1}\"", property, obj);
			return obj;
		}

		public override void useMapEntry (Property property, long? mask, object value)
		{
			Logger logger = this.Logger;
			// The map is expected on top of the variable stack; it is popped to work on and pushed
			// back at the end, leaving the stack unchanged.
			Variable itemStack = this.popThis ();
			IDictionary map = null;
			if (itemStack.Instance is IDictionary) {
				map = (IDictionary)itemStack.Instance;
			} else {
				logger.throwException("(this) CONTEXT CORRUPTED! EXPECTED Map BUT" + 
				string.Format(" FOUND {0}", itemStack.Instance.GetType().FullName), itemStack.Instance.GetType().FullName);
			}
			// The current value of the mask property decides the key type: a long? key when it
			// holds a long, otherwise an int? converted from mask.
			object sampleKey = this.getGetter(property.Mask, mask);
			object key = null;
			try
			{
				if (sampleKey is long?) {
					key = Activator.CreateInstance(typeof(long?), mask);
				}else {
					key = Activator.CreateInstance(typeof(int?), System.Convert.ToInt32(mask));
				}
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("CONSTRUCTOR (String.class) UNDEFINED IN CLASS {0}! KEY CLASS MUST HAVE THIS CONSTRUCTOR!", sampleKey.GetType().FullName)
					, sampleKey.GetType().FullName);
			}
			map[key] = value;
			logger.dummy("(useMapEntry) KEY \"{0}\" WITH VALUE \"{1}\" PUSH CORRECTLY TO MAP", key, value);
			this.pushThis (itemStack);
		}

		public override ICollection useMapValues (Property property) {
			// Decoding gathers no map values, so an empty list is returned.
			return new List<object>();
		}

		public override bool useFastBinTrack (Property property) {
			// Only the listMeasures property at order 11 of a Page is handled here; returning
			// false leaves it to the general path.
			if (property.Order != 11 || property.PropertyName != "listMeasures" || property.ClassType != typeof(Page))
			{
				return false;
			}
			BinTrackMeasure binTrackMeasure = (BinTrackMeasure) (object) this.Output.Message;
			// The fast path also requires a decoded page of the common or intensive type.
			if (binTrackMeasure == null || binTrackMeasure.Page == null || (binTrackMeasure.page.PageType != IPageType.PAGE_TYPE_COMMON && binTrackMeasure.page.PageType != IPageType.PAGE_TYPE_INTENSIVE))
			{
				return false;
			}
			this.Logger.dummy("(useFastBinTrack)", new object[0]);
			int? pageSize = binTrackMeasure.page.PageSize;
			int? samplerMask = binTrackMeasure.Page.TrackHeader.SamplerMask;
			List<int> samplers = new List<int>();
			// Each set bit among the low ten bits of SamplerMask selects a sampler: a mask of 5
			// gives samplers 1 and 4, and a null mask gives none.
			int sampler = 1;
			for (int i = 0; i < 10; i++)
			{
				if ((samplerMask & sampler) == sampler)
				{
					samplers.Add(sampler);
				}
				sampler = sampler << 1;
			}
			List<GalviNia.message.common.PageMeasure> listMeasures = binTrackMeasure.Page.ListMeasures;
			// Each report is a 3-byte value widened into a 4-byte buffer.
			int valueLength = 3;
			byte[] valueBytes = new byte[4];
			for (int measureIndex = 0; measureIndex < pageSize; measureIndex++)
			{
				// Reading stops once the input is used up, even if fewer than PageSize measures
				// were read; with no samplers the loop only adds empty measures.
				if (samplers.Count > 0 && this.beginIndex >= this.input.Length)
				{
					break;
				}
				GalviNia.message.common.PageMeasure pageMeasure = new GalviNia.message.common.PageMeasure();
				listMeasures.Add(pageMeasure);
				TorneLor.utility.SortedMap<int?, GalviNia.message.common.MeasureReport> reports = new TorneLor.utility.SortedMap<int?, GalviNia.message.common.MeasureReport>();
				pageMeasure.ListReports = reports;
				for (int j = 0; j < samplers.Count; j++)
				{
					GalviNia.message.common.MeasureReport report = new GalviNia.message.common.MeasureReport();
					((SortedDictionary<int?, GalviNia.message.common.MeasureReport>) reports).Add(new int?(samplers[j]), report);
					try
					{
						System.Array.Copy(this.input, this.beginIndex, valueBytes, 0, valueLength);
					}
					catch (System.Exception ex)
					{
						var m = ex.Data;
					}
					this.beginIndex += valueLength;
					// Sign extension: if the top bit of the third byte is set, the fourth byte
					// becomes 255, so on a little-endian machine FF FF FF reads as -1 and 01 00 00
					// as 1.
					if ((valueBytes[2] & 128) == 128)
					{
						valueBytes[3] = 255;
					}
					else
					{
						valueBytes[3] = 0;
					}
					report.Value = new int?(BitConverter.ToInt32(valueBytes, 0));
				}
			}
			// True tells the caller that the property was fully decoded here.
			return true;
		}
	}
}
