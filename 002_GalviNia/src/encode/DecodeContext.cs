/*
 * Decodes a semicolon-separated text message into a header H and its message M. startEncoding
 * resets the read position, and useHeader creates the output header. Each later call reads the
 * next token into a field of the object on top of the "this" stack. Class, collection and map
 * calls create nested objects and store them the same way. endEncoding raises an error for any
 * non-blank text left unread and links the message back to its header. errorEncoding logs the
 * failure and clears the partial output.
 */
namespace GalviNia.encode
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using TxtActivityUserReview = GalviNia.message.txt.TxtActivityUserReview;
	using Logger = GalviNia.logger.Logger;
	using TcpHeader = GalviNia.message.tcp.TcpHeader;
	using TxtHeader = GalviNia.message.txt.TxtHeader;
	using GalviNia.utility;

	public class DecodeContext<H, M> : BaseContext where H : GalviNia.message.Header<M, H> where M : GalviNia.message.Message<H, M>
	{
		private readonly string input;
		/// <summary>
		/// Start of the next unread token. After the last token it sits one past the end of the
		/// input, because endIndex falls back to input.Length and the position moves past the
		/// delimiter.
		/// </summary>
		private int beginIndex;
		private bool currentTxtBuggieVersion = false;
		private bool forcefullyDecode;
		private H output;

		public DecodeContext(string input, Logger logger) : base(logger)
		{
			this.input = input;
			this.beginIndex = 0;
			forcefullyDecode = false;
			currentTxtBuggieVersion = false;
		}

		/// <summary>
		/// Stays default until useHeader succeeds, and is cleared again by errorEncoding.
		/// </summary>
		public virtual H Output
		{
			get
			{
				return output;
			}
		}

		public override bool Encoding
		{
			get
			{
				return false;
			}
		}

		public virtual bool ForcefullyDecode
		{
			set
			{
				forcefullyDecode = value;
			}
			get
			{
				return forcefullyDecode;
			}
		}

		public override void startEncoding()
		{
			base.startEncoding();
			EncoderLogger logger = Logger;
			beginIndex = 0;
			output = default(H);
			logger.info(string.Format("START DECODING INPUT \"{0}\"...", input), input);
		}

		public override void endEncoding()
		{
			Logger logger = Logger;
			// Example: for "a;b" two tokens leave beginIndex at 4, which is length + 1, so the
			// check is skipped. For "a;b;" beginIndex is 4 and the length is 4, so the rest is the
			// empty string, which is blank and accepted.
			if (beginIndex - 1 != input.Length)
			{
				string discard = input.Substring(beginIndex);
				if (discard.Trim().Length > 0)
				{
					logger.throwException(string.Format("DECODING MESSAGE FAILURE! DATA \"{0}\" NOT DECODED!", discard), discard);
				}
			}
			base.endEncoding();
			// The header's message gets a reference back to the header only after decoding has
			// completed.
			if (output.Message != null)
			{
				output.Message.header = output;
			}
			logger.info(string.Format("DECODING SUCCESS! OUTPUT \"{0}\"", output), output);
		}

		public override void errorEncoding()
		{
			base.errorEncoding();
			string headerClassName = null;
			string messageClassName = null;
			if (output != null)
			{
				headerClassName = output.GetType().Name;
				if (output.Message != null)
				{
					messageClassName = output.Message.GetType().Name;
				}
			}

			// The failure is written through a separate logger and flushed at once, before the
			// partial header and message are cleared.
			Logger logger2 = new Logger(2, "DecodeContextError");
			logger2.error(string.Format("ERRORS DECODING TEXT \"{0}\" DUE ERRORS PARTIALLY ", input) + string.Format("DECODED AS HEADER {0} WITH MESSAGE {1}", headerClassName, messageClassName), input, headerClassName, messageClassName);
			logger2.flush();

			Logger logger = Logger;
			if (output != null)
			{
				output.Message = default(M);
				output = default(H);
			}
			logger.error("ERRORS DURING DECODING DUE PREVIOUS ERRORS!");
		}

		public override object useHeader(Type headerClass)
		{
			Logger logger = Logger;

			object instance = null;
			try
			{
                instance = Activator.CreateInstance(headerClass);
				if (instance == null)
				{
					logger.throwException("CANNOT CREATE HEADER OF CLASS!", typeof(TcpHeader).FullName);
				}

				// The instance is checked against the generic header type before being cast to H,
				// and only then becomes the output. Any exception in creating or checking it ends
				// in the catch below.
				if (instance is GalviNia.message.Header<M, H>)
				{
					this.output = (H) instance;
				}
				else
				{
					logger.throwException(string.Format("HEADER CLASS MISMATCH! FOUND {0}", instance.GetType().FullName) + string.Format(" REQUIRED {0}", typeof(TcpHeader).FullName), instance.GetType().FullName, typeof(TcpHeader).FullName);
				}
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("HEADER CLASS {0} MISMATCHING. REVIEW DEFAULT CONSTRUCTOR!", headerClass.FullName), headerClass.FullName);
			}
			logger.dummy("(useHeader) HEADER CLASS \"{0}\" HAS VALUE \"{1}\"", headerClass.FullName, instance);
			return instance;
		}

		public override void useProperty(Property property)
		{
			// Binary filler fields have no text token, so they consume nothing here.
			if (property.Annotation != null && property.Annotation.BinaryFiller)
			{
				return;
			}

			Logger logger = Logger;
			int inputLength = input.Length;
			// Being past the end means every token has been read. In forced mode the property is
			// silently left unset. Equal to the length is still accepted and yields an empty
			// token, as after a trailing ";".
			if (beginIndex > inputLength)
			{
				if (forcefullyDecode)
				{
					return;
				}
				logger.throwException(string.Format("TRYING TO USING PROPERTY {0} ", property) + string.Format("WITH MESSAGE \"{0}\" WHERE LENGTH=START INDEX!", input), property.ToString(), input);
			}

			int endIndex = input.IndexOf(";", beginIndex, StringComparison.Ordinal);
			if (endIndex == -1)
			{
				endIndex = inputLength;
			}

			string value = input.Substring(beginIndex, endIndex - beginIndex);
			beginIndex = endIndex + 1;

			Variable var = peekThis();
			object tmp = property.Format.decode(value, property, var.InstanceClass);

			int bits = property.Bits;
			// Keeps only the low bits. For example, bits 3 gives mask 7, and a decoded value of 13
			// becomes 5. Bits set by MessageUtility override the property's value when positive.
			if (bits > 0)
			{
				long mask;
				if (property.JniDependentBits && MessageUtility != null)
				{
					int? v = MessageUtility.Bits;
					if (v > 0)
					{
						bits = v.Value;
					}
				}

				mask = ((long) System.Math.Pow(2.0, bits)) - 1;
				try
				{
					// Unboxing to long fails for a boxed int, so the int form is tried next. If
					// both casts fail, the decoded value is stored unchanged.
					tmp = (long) tmp & mask;
				}
				catch (Exception)
				{
					try
					{
						tmp = (int) tmp & (int) mask;
					}
					catch (Exception)
					{
					}
				}
			}

			setSetter(property, tmp);
			logger.dummy("(useProperty) PROPERTY \"{0}\" HAS VALUE \"{1}\" THAT DECODED IS \"{2}\"", property, value, tmp);

			bool noMoreVars = false;
			try
			{
				// Once the version field of TxtHeader is decoded, the flag records whether it
				// equals 1. That flag later decides how a short assistantHostname record is
				// handled.
				if (property.ClassType == typeof(TxtHeader) && property.getProperty().Equals(typeof(TxtHeader).GetTypeInfo().GetDeclaredField("version")))
				{
					object currentpv = getGetter("version");
					currentTxtBuggieVersion = currentpv != null && currentpv.Equals(1);
				}

				if (property.ClassType == typeof(TxtActivityUserReview) && property.getProperty().Equals(typeof(TxtActivityUserReview).GetTypeInfo().GetDeclaredField("assistantHostname")) && currentTxtBuggieVersion)
				{
					// Under that flag, if the input ends at assistantHostname, the hostname and
					// port get fixed defaults. Forced mode is then switched on, so the remaining
					// properties are skipped instead of raising errors.
					if (beginIndex > inputLength)
					{
						setSetter("assistantHostname", "localhost");
						setSetter("assistantPort", 40004);
						noMoreVars = true;
					}
				}
			}
			catch (Exception)
			{
			}

			if (noMoreVars)
			{
				forcefullyDecode = true; // COMPLETE PACKET DECODING...
			}
		}

		/// <summary>
		/// A checksum marked binary-only is read as an ordinary property. Unlike useProperty, a
		/// position equal to the length is rejected here, so an empty trailing checksum token is
		/// not allowed.
		/// </summary>
		public override void useChecksum(Property property)
		{
			if (property.ChecksumEncoder.OnlyBinary)
			{
				this.useProperty(property);
				return;
			}

			Logger logger = Logger;
			int inputLength = input.Length;
			if (beginIndex >= inputLength)
			{
				if (forcefullyDecode)
				{
					return;
				}
				logger.throwException("TRYING TO USING PROPERTY FOR CHECKSUMMING" + string.Format(" {0} WITH MESSAGE LENGTH=START INDEX!", property), property.ToString());
			}

			// TXT DECODING ONLY.
			int endIndex = input.IndexOf(";", beginIndex, StringComparison.Ordinal);
			if (endIndex == -1)
			{
				endIndex = inputLength;
			}

			string value = input.Substring(beginIndex, endIndex - beginIndex);
			if (!property.ChecksumEncoder.OnlyBinary)
			{
				// The checksum covers everything before the checksum token except its preceding
				// ";". For example, in "A;B;123" the text is "A;B" and "123" must equal the
				// calculated value as a string.
				string text = input.Substring(0, beginIndex - 1);
				int? crc = property.ChecksumAlgorithm.calculate(text);
				logger.dummy(string.Format("(useChecksum) CRC CALCULATION FOR TEXT \"{0}\" IS \"{1}\"", text, crc), text, crc);

				if (!value.Equals(crc.ToString()))
				{
					logger.dummy("(useChecksum) COMPARATION CRC \"{0}\" AND \"{1}\" FAILURE!", value, crc);
					logger.throwException(string.Format("CHECKSUMMING ERROR. FOUND \"{0}\" BUT REQUIRED", value) + string.Format(" \"{0}\" FOR INPUT \"{1}\"", crc, text), value, crc.ToString(), text);
				}
				logger.dummy("(useChecksum) COMPARATION CRC \"{0}\" AND \"{1}\" SUCCESS.", value, crc);
			}

			beginIndex = endIndex + 1;

			Variable var = peekThis();
			object tmp = property.Format.decode(value, property, var.InstanceClass);
			setSetter(property, tmp);
		}

		public override void useDataSize(Property property)
		{
			useProperty(property);
		}

		/// <summary>
		/// Creates the object with its parameterless constructor and stores it in the field of the
		/// current "this". iterateClass reuses this for each collection element.
		/// </summary>
		public override object useClass(Property property, Type definitionClass)
		{
			Logger logger = Logger;
			object instance = null;
			try
			{
                instance = Activator.CreateInstance(definitionClass);
				setSetter(property, instance);
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("UNABLE TO STORE CLASS {0} IN FIELD {1}", definitionClass.FullName, property), definitionClass.FullName, property.ToString());
			}
			logger.dummy("(useClass) CLASS \"{0}\" HAS VALUE \"{1}\"", property, instance);
			return instance;
		}

		public override object iterateClass(Property property, Type definitionClass)
		{
			EncoderLogger logger = Logger;
			object instance = useClass(property, definitionClass);
			logger.dummy("(iterateClass) ITERATE \"{0}\" HAS VALUE \"{1}\"", property, instance);
			return instance;
		}

		/// <summary>
		/// Any creation failure, or a type that is not an ICollection, is raised with the
		/// collection and field names.
		/// </summary>
		public override System.Collections.ICollection useCollection(Property property, Type collectionClass)
		{
			Logger logger = Logger;
			System.Collections.ICollection instance = null;
			try
			{
				instance = (System.Collections.ICollection) Activator.CreateInstance(collectionClass);
				setSetter(property, instance);
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("UNABLE TO STORE COLLECTION {0} ", collectionClass.FullName) + string.Format("IN FIELD \"{0}\"", property), collectionClass.FullName, property.ToString());
			}
			logger.dummy("(useCollection) COLLECTION \"{0}\" HAS VALUE \"{1}\"", property, instance);
			return instance;
		}

		public override System.Collections.IDictionary useMap(Property property, Type mapClass)
		{
			Logger logger = Logger;
			System.Collections.IDictionary instance = null;
			try
			{
				instance = (System.Collections.IDictionary) Activator.CreateInstance(mapClass);
				setSetter(property, instance);
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("UNABLE TO STORE MAP {0} IN FIELD \"{1}\"", mapClass.FullName, property), mapClass.FullName, property.ToString());
			}
			logger.dummy("(useMap) MAP \"{0}\" HAS VALUE \"{1}\"", property, instance);
			return instance;
		}

		public override void useMapEntry(Property property, long? mask, object value)
		{
			Logger logger = Logger;

			// TOP CONTEXT.
			Variable vertex = popThis(); // NEW KEY-VALUE POP CONTEXT
			System.Collections.IDictionary map = null;
			System.Collections.IDictionary tmpmap;
            tmpmap = vertex.Instance as System.Collections.IDictionary;
            if (tmpmap != null)
			{
				map = tmpmap;
			}
			else
			{
				logger.throwException("(this) CONTEXT CORRUPTED! EXPECTED Map BUT" + string.Format(" FOUND {0}", vertex.Instance.GetType().FullName), vertex.Instance.GetType().FullName);
			}

			object maskKeyObject = getGetter(property.Mask, mask);
			object key = null;
			try
			{
				// The key's type follows the type of the value held for the property's mask: long?
				// when that value is a long, otherwise int?. A mask outside the int range makes
				// Convert.ToInt32 throw, which ends in the catch.
				if (maskKeyObject is long?)
				{
                    key = Activator.CreateInstance(typeof(long?), mask);
				}
				else
				{
                    key = Activator.CreateInstance(typeof(int?), Convert.ToInt32((long?) mask));
				}
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException(string.Format("CONSTRUCTOR (String.class) UNDEFINED IN CLASS {0}! KEY CLASS MUST HAVE THIS CONSTRUCTOR!", maskKeyObject.GetType().FullName), maskKeyObject.GetType().FullName);
			}

			// Indexer assignment replaces the value of a key that already exists instead of
			// failing.
			map[key] = value;
			logger.dummy("(useMapEntry) KEY \"{0}\" WITH VALUE \"{1}\" PUSH CORRECTLY TO MAP", key, value);

			pushThis(vertex);
		}

		public override System.Collections.ICollection useMapValues(Property property)
		{
			// Returns a new empty list on each call. Nothing is read from the input.
			return new List<object>();
		}
	}

}
