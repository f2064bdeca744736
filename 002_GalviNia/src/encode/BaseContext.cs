/*
 * Provides the shared base for encoder and decoder contexts: subclasses supply the
 * direction-specific use* and iterateClass hooks, while this class resolves dotted property paths
 * against a table of named variables and a stack of current "this" objects. pushThis and popThis
 * keep the "this" entry of the variable table pointing at the stack top, and every getter, setter,
 * mask and loop lookup goes through ExecuteGetter or ExecuteSetter, which walk the path one part
 * at a time with Xetter. Primitive properties bypass path lookup and read or push values on the
 * iterable variable at the stack top. A wrapped logger indents its messages by stack depth and can
 * have exception logging switched off around lookups that are allowed to fail.
 */
using TorneLor.utility;
using GalviNia.encode.annotation;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.txt;
using GalviNia.service;
using GalviNia.utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GalviNia.encode
{
	public abstract class BaseContext
	{
		public const bool EXCLUDE_JNI_801 = false;
		public const bool EXCLUDE_JNI_809 = false;
		public const bool EXCLUDE_JNI_901 = false;
		public const bool EXCLUDE_JNI_903 = false;
		public const bool EXCLUDE_JNI_689_P = false;
		public const bool EXCLUDE_JNI_690_P = false;
		public const bool EXCLUDE_JNI_16BIT = false;

		/// <summary>
		/// Public constant sample width, in bits.
		/// </summary>
		public static readonly int SAMPLER_BITS = 16;

		/// <summary>
		/// Every this-many calls to startEncoding, across all contexts, the shared counter wraps
		/// back to zero.
		/// </summary>
		private const int GC_MESSAGE_LIMIT = 50;

		public const string DELIMITER = ";";
		private const string THIS = "this";

		/// <summary>
		/// Guards MESSAGE_COUNT, which every context instance shares.
		/// </summary>
		private static readonly object MUTEX = new object();
		private static int MESSAGE_COUNT = 0;

		private readonly EncoderLogger logger;

		/// <summary>
		/// Timing entries in insertion order, filled by addTime and printed by logTime.
		/// </summary>
		private List<TimingLog> list = new List<TimingLog>();

		/// <summary>
		/// Named variables visible to path lookups; the key "this" always tracks the top of
		/// stackThis.
		/// </summary>
		private readonly HashMap<string, Variable> mapVariables;
		private readonly Stack<Variable> stackThis;

		private bool complete;

		protected BaseContext(Logger logger)
		{
			// The same context is passed as both outer instance and context, so log indentation
			// follows this context's stack depth.
			this.logger = new EncoderLogger(this, logger, this);
			this.mapVariables = new HashMap<string, Variable>();
			this.stackThis = new Stack<Variable>();
		}

		public abstract bool Encoding { get; }

		public virtual bool Decoding
		{
			get
			{
				return !Encoding;
			}
		}

		protected internal virtual EncoderLogger Logger
		{
			get
			{
				return logger;
			}
		}

		public abstract object useHeader(Type headerClass);

		public abstract void useProperty(Property property);

		public abstract void useChecksum(Property property);

		public abstract void useDataSize(Property property);

		public abstract object useClass(Property property, Type definitionClass);

		public abstract ICollection useCollection(Property property, Type collectionClass);

		public abstract IDictionary useMap(Property property, Type mapClass);

		public abstract void useMapEntry(Property property, long? mask, object value);

		public abstract ICollection useMapValues(Property property);

		public abstract object iterateClass(Property property, Type definitionClass);

		public virtual bool Complete
		{
			get
			{
				return this.complete;
			}
			set
			{
				this.complete = value;
			}
		}


		public virtual IMessageUtility MessageUtility { get; set; }


		/// <summary>
		/// Counts started messages under MUTEX; on the 50th call the counter resets to 0 and the
		/// local gc flag becomes true, so calls 50, 100 and so on set it. Also clears the
		/// completion flag.
		/// </summary>
		public virtual void startEncoding()
		{

			bool gc = false;
			lock (MUTEX)
			{
				MESSAGE_COUNT++;
				if (MESSAGE_COUNT >= GC_MESSAGE_LIMIT)
				{
					MESSAGE_COUNT = 0;
					gc = true;
				}
			}
			this.complete = false;
		}

		public virtual void endEncoding()
		{
			this.complete = true;
		}

		public virtual void errorEncoding()
		{
			this.complete = false;
		}

		public virtual bool useFastBinTrack(Property property)
		{
			return false;
		}

		/// <summary>
		/// For primitive properties the value comes from the iterable variable on top of the stack
		/// through next(), so repeated calls read successive elements; other properties are
		/// resolved as a path from the property name. An empty stack or a non-iterable top reaches
		/// throwException.
		/// </summary>
		public virtual object getGetter(Property property, params object[] keys)
		{
			object value = null;
			if (property.PrimitiveType)
			{
				Variable thisv = peekThis();
				if (thisv == null || !thisv.IterableType)
				{
					logger.throwException(string.Format("VARIABLE {0} ", thisv) + string.Format("WITH PRIMITIVE \"{0}\" MUST BE ITERABLE FOR GETTING VALUE!", property), thisv == null ? "(null)" : thisv.ToString(), property.ToString());
				}
				value = thisv.next();
				logger.dummy("(getGetter) PRIMITIVE \"{0}\" HAS VALUE \"{1}\"", property, value);
			}
			else
			{
				value = getGetter(property.PropertyName, keys);
				logger.dummy("(getGetter) PRIMITIVE \"{0}\" HAS VALUE \"{1}\"", property, value);
			}
			return value;
		}

		/// <summary>
		/// Mirror of getGetter: primitives are appended to the iterable top-of-stack variable with
		/// pushValue, others are written through the named path.
		/// </summary>
		public virtual void setSetter(Property property, object value, params object[] keys)
		{
			if (property.PrimitiveType)
			{
				Variable thisv = peekThis();
				if (thisv == null || !thisv.IterableType)
				{
					logger.throwException(string.Format("VARIABLE {0} WITH PRIMITIVE", thisv) + string.Format(" \"{0}\" MUST BE ITERABLE FOR SETTING VALUE!", property), thisv == null ? "(null)" : thisv.ToString(), property.ToString());
				}
				thisv.pushValue(value);
				logger.dummy("(setSetter) PRIMITIVE \"{0}\" SET VALUE \"{1}\"", property, value);
			}
			else
			{
				setSetter(property.PropertyName, value, keys);
				logger.dummy("(setSetter) PRIMITIVE \"{0}\" SET VALUE \"{1}\"", property, value);
			}
		}

		public virtual long getVariableMask(Property property)
		{
			// Reads the mask of the current top variable; an empty stack makes peekThis return
			// null.
			return peekThis().Mask;
		}

		/// <summary>
		/// Resolves the presence mask named by property.Mask. A TxtHeader "message" field whose
		/// "version" getter equals the int 1 skips the lookup and gets -1, meaning every bit set;
		/// any exception in that check is swallowed and the normal lookup runs.
		/// </summary>
		public virtual long getMask(Property property, params object[] keys)
		{
			long value = 0;

			bool force = false;
			try
			{
				if (property.ClassType == typeof(TxtHeader))
				{
					if (property.getProperty().Equals(typeof(TxtHeader).GetRuntimeFields().First(it => it.Name == "message")))
					{
						object version = getGetter("version");
						if (version != null && version.Equals(1))
						{
							value = - 1L; //All 
							force = true;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			if (force)
			{
				return value;
			}

			try
			{
				String mask_ = property.Mask;
				// Exception logging is switched off so a failing path lookup does not log before
				// the RequireMask decision below; the finally block turns it back on on every
				// route.
				logger.disableException();
				value = getMask(mask_, keys);
				logger.enableException();
			}
			catch (Exception)
			{
				logger.enableException();
				// An unresolvable mask yields 0 when the property does not require one, otherwise
				// it is reported through throwException.
				if (property.RequireMask == false)
				{
					value = 0; //Not found/exist, not necessary: i'll ignore it
				}
				else
				{
					logger.throwException("UNABLE TO LOAD MASK FOR PROPERTY \"{0}\"," + " PROPERTY DOES NOT EXIST! REMEMBER WHAT YOU CAN USE REQUIREMASK=FALSE" + " IF YOU NEED IT..", property);
				}
			}
			finally
			{
				logger.enableException();
			}
			return value;
		}

		/// <summary>
		/// Same as the general mask lookup but for property.ValueMask, with no TxtHeader special
		/// case and with the exception always logged before deciding between 0 and throwException.
		/// </summary>
		public virtual long getValueMask(Property property, params object[] keys)
		{
			long value = 0;

			try
			{
				String mask_ = property.ValueMask;
				value = getMask(mask_, keys);
			}
			catch (Exception ex)
			{
				logger.exception(ex);

				if (property.RequireValueMask == false)
				{
					value = 0; //Not found/exist, not necessary: i'll ignore it
				}
				else
				{
					logger.throwException("UNABLE TO LOAD MASK FOR PROPERTY \"{0}\", PROPERTY DOES NOT " + "EXIST! REMEMBER WHAT YOU CAN USE REQUIREVALUEMASK=FALSE" + " IF YOU NEED IT..", property);
				}
			}
			return value;
		}

		/// <summary>
		/// Loop count priority: a positive fixed Size wins, otherwise the value at the Loop path,
		/// otherwise -1. For example Size 0 and a Loop path whose value is "3" gives 3.
		/// </summary>
		public virtual long getLoop(Property property, params object[] keys)
		{
			long loop = -1L;

			object value = null;

			ICollectionEncoder collection = property.CollectionEncoder;

			if (collection.Size > 0)
			{
				value = collection.Size;
			}
			else if (!string.IsNullOrEmpty(collection.Loop))
			{
				string _loop = collection.Loop;
				value = getGetter(_loop, keys);
			}

			try
			{
				if (value != null)
				{
					// Parses the textual form, so numeric boxes of any width and numeric strings
					// both work; a null value keeps -1.
					loop = long.Parse(value.ToString());
				}
				logger.dummy("(getLoop) LOOP OF PROPERTY \"{0}\" WITH VALUE \"{1}\"", property, loop);
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException("UNABLE TO PARSE LOOP \"{0}\" WITH VALUE \"{1}\"", property, (value == null ? "(null)" : value.ToString()));
			}
			return loop;
		}

		/// <summary>
		/// Reads the value at the path and parses it as a long; a null value gives mask 0, an
		/// unparsable one reaches throwException.
		/// </summary>
		public virtual long getMask(string property, params object[] keys)
		{
			long mask = 0;

			object value = getGetter(property, keys);

			try
			{
				if (value != null)
				{
					mask = long.Parse(value.ToString());
				}
				logger.dummy("(getMask) MASK OF PROPERTY \"{0}\" WITH VALUE \"{1}\"", property, mask);
			}
			catch (Exception ex)
			{
				logger.exception(ex);
				logger.throwException("UNABLE TO PARSE MASK \"{0}\" WITH VALUE \"{1}\"", property, (value == null ? "(null)" : value.ToString()));
			}
			return mask;
		}

		public virtual void exception(Exception ex)
		{
			logger.exception(ex);
		}

		public virtual void exception(Property property, Exception ex)
		{
			logger.error(string.Format("ERRORS PROCESSING PROPERTY \"{0}\"", property), property);
			logger.exception(ex);
		}

		/// <summary>
		/// Uses the Name of the IVariableEncoder attribute on the instance's class; returns null
		/// for a null variable or instance, or when the attribute is absent.
		/// </summary>
		private string getInstanceName(Variable variable)
		{
			if (variable == null || variable.Instance == null)
			{
				return null;
			}

			string name = null;
			annotation.IVariableEncoder tv = variable.InstanceClass.GetTypeInfo().GetCustomAttribute<annotation.IVariableEncoder>();
			if (tv != null)
			{
				name = tv.Name;
			}
			return name;
		}

		/// <summary>
		/// Registers the variable under its attribute name so later paths can start with that name;
		/// unnamed instances are not registered.
		/// </summary>
		private void putInstance(Variable instance)
		{
			String name = getInstanceName(instance);
			if (name == null || name.Length == 0)
			{
				return;
			}

			putVariable(name, instance);
		}

		/// <summary>
		/// Returns null instead of throwing when the stack is empty.
		/// </summary>
		public virtual Variable peekThis()
		{
			Variable thisv = null;

			if(stackThis.Count > 0){
				thisv = stackThis.Peek();
			}

			return thisv;
		}

		/// <summary>
		/// The instance is registered by name before being pushed, then "this" is rebound to it;
		/// the previous top is returned to the caller.
		/// </summary>
		public virtual Variable pushThis(Variable thisValue)
		{
			logger.dummy("(pushThis) PUSH NEW TOP OF STACK \"{0}\"", thisValue);
			putInstance(thisValue);
			Variable oldThis = peekThis();

			stackThis.Push(thisValue);

			putVariable(THIS, thisValue);
			return oldThis;
		}

		/// <summary>
		/// Pops the top and rebinds "this" to the new top, which is null once the stack is empty.
		/// Stack.Pop throws if called on an empty stack.
		/// </summary>
		public virtual Variable popThis()
		{
			Variable value = stackThis.Pop();
			Variable peek = peekThis();
			logger.dummy("(popThis) POP NEW TOP OF STACK \"{0}\"", peek);
			putVariable(THIS, peek);
			return value;
		}

		/// <summary>
		/// Empty or null keys are ignored; otherwise the old entry is removed and replaced, and the
		/// old value is returned.
		/// </summary>
		private Variable putVariable(string key, Variable value)
		{
			if (key == null || key.Length == 0)
			{
				return null;
			}
			Variable prev = removeVariable(key);
			this.mapVariables[key] = value;
			return prev;
		}

		private Variable removeVariable(string key)
		{
			if (key == null || key.Length == 0)
			{
				return null;
			}
			Variable value = this.mapVariables[key];
			this.mapVariables.Remove(key);
			return value;
		}

		/// <summary>
		/// Runs a full path resolution and returns what the last Xetter got.
		/// </summary>
		public virtual object getGetter(string property, params object[] keys)
		{
			ExecuteGetter get_ = new ExecuteGetter(this, this, property, keys);
			get_.execute();
			return get_.Output;
		}

		public virtual void setSetter(string property, object value, params object[] keys)
		{
			new ExecuteSetter(this, this, property, value, keys).execute();
		}

		private class TimingLog
		{
			public string key;
			public long time;
			/// <summary>
			/// Formats as "[key - time]", e.g. "[parse - 12]".
			/// </summary>
			public override string ToString()
			{
				return "[" + key + " - " + time + "]";
			}
		}

		public void addTime(string key, long time)
		{
			TimingLog log = new TimingLog { key = key, time = time };
			list.Add(log);
		}

		/// <summary>
		/// Joins all recorded timings with ",", in the order they were added.
		/// </summary>
		public string logTime()
		{
			return TorneLor.utility.StringUtility.formatCollection(list, ",");
		}

		private class ExecuteGetter : ExecuteXetter
		{
			private readonly BaseContext outerInstance;

			internal object output;

			internal ExecuteGetter(BaseContext outerInstance, BaseContext context, string property, params object[] keys) : base(outerInstance, context, property, keys)
			{
				this.outerInstance = outerInstance;
			}

			public virtual object Output
			{
				get
				{
					return this.output;
				}
			}

			protected internal override void executeXetter(Xetter xetter)
			{
				output = xetter.get();
			}
		}

		private class ExecuteSetter : ExecuteXetter
		{
			internal readonly object input;
			private readonly BaseContext outerInstance;

			internal ExecuteSetter(BaseContext outerInstance, BaseContext context, string property, object input, params object[] keys) : base(outerInstance, context, property, keys)
			{
				this.outerInstance = outerInstance;
				this.input = input;
			}

			protected internal override void executeXetter(Xetter xetter)
			{
				xetter.set(input);
			}
		}

		/// <summary>
		/// Base of path execution: splits the property path, walks each part from a starting
		/// variable, and hands the final Xetter to executeXetter for either a get or a set.
		/// </summary>
		private abstract class ExecuteXetter
		{
			internal readonly BaseContext context;
			private readonly BaseContext outerInstance;

			internal readonly string property;

			internal readonly Stack<object> stackKeys;

			internal ExecuteXetter(BaseContext outerInstance, BaseContext context, string property, params object[] keys)
			{
				this.outerInstance = outerInstance;
				this.context = context;
				this.property = property;
				// Keys are pushed in reverse so keys[0] ends on top; each part ending in "{}" then
				// consumes the next key from left to right. For keys (7, 9) and path "a{}.b{}",
				// "a{}" gets 7 and "b{}" gets 9.
				this.stackKeys = new Stack<object>();
				if (keys != null && keys.Length != 0)
				{
					for (int i = keys.Length - 1; i >= 0; i--)
					{
						object key = keys[i];
						stackKeys.Push(key);
					}
				}
			}

			protected internal abstract void executeXetter(Xetter xetter);

			internal virtual Logger Logger
			{
				get
				{
					return context.Logger;
				}
			}

			internal virtual Variable getVariable(string property)
			{
				return context.mapVariables[property];
			}

			/// <summary>
			/// Every part sees the current top key, but only a part with curly brackets pops it, so
			/// parts without "{}" do not use up keys.
			/// </summary>
			internal virtual Xetter getXetter(Variable variable, string text)
			{
				if (variable == null)
				{
					return null;
				}
				object key = null;
				if (stackKeys.Count > 0)
				{
					key = stackKeys.Peek();
				}
				Xetter xetter = new Xetter(outerInstance, variable, text, key);
				if (xetter.hasKeyBrackets() && stackKeys.Count > 0)
				{
					stackKeys.Pop();
				}
				return xetter;
			}

			public virtual void execute()
			{
				// Parts come from splitting the path with the pattern "[.]"; if that yields
				// nothing, the whole path is a single part.
				String[] parts = TorneLor.utility.StringHelperClass.Split(property, "[.]",true);
				if (parts == null || parts.Length == 0)
				{
					parts = new string[]{this.property};
				}
				int o = 0;
				string p = parts[o++];
				// When the first part is not a registered variable name, resolution starts from
				// "this" and o steps back so that part is read as a member of "this": "version"
				// becomes this.version, while "header.version" with "header" registered reads
				// version on header.
				Variable variable = getVariable(p);
				if (variable == null)
				{
					variable = getVariable(THIS);
					o--;
				}

				int n = parts.Length;
				Xetter xetter = null;

				// A single-part path that matched a registered name is still resolved as a member
				// of "this" using the whole path text.
				if (o == 1 && parts.Length == 1)
				{
					variable = getVariable(THIS);
					xetter = getXetter(variable, this.property);
				}
				else
				{
					bool f = true;
					while (variable != null && o < n)
					{
						if (f)
						{
							f = false;
						}
						else
						{
							// After the first part, each step reads the previous part's value and
							// wraps it as the variable for the next part.
							object tmp = xetter.get();
							if (tmp != null)
							{
								variable = new Variable(tmp);
							}
						}
						if (variable != null)
						{
							string _p = parts[o++];
							xetter = getXetter(variable, _p);
							if (xetter == null)
							{
								variable = null;
							}
						}
					}
				}

				// The get or set runs only when every part was walked and a Xetter exists;
				// otherwise only a dummy log line is emitted and nothing is read or written.
				if (variable != null && o == n && xetter != null)
				{
					executeXetter(xetter);
				}
				else
				{
					Logger.dummy("UNABLE TO EXECUTE PROPERTY \"{0}\" DUE UNKNOW" + " VALUE, POSSIBILE NULL VALUES", this.property);
				}
			}
		}

		/// <summary>
		/// Accessor for one path part on one variable. A trailing "{}" means a map lookup by key,
		/// "[]" means the first element, other bracket pairs are rejected.
		/// </summary>
		private class Xetter
		{
			private readonly object key;
			private readonly BaseContext outerInstance;

			private readonly string property;

			private readonly Variable variable;

			internal Xetter(BaseContext outerInstance, Variable variable, string property, object key)
			{
				this.outerInstance = outerInstance;
				this.variable = variable;
				this.property = property;
				this.key = key;
			}

			/// <summary>
			/// Removes the last two characters when the part ends in a bracket pair, e.g. "items{}"
			/// becomes "items".
			/// </summary>
			public virtual string SimpleProperty
			{
				get
				{
					string p = this.property;
					if (hasBrackets())
					{
						p = p.Substring(0, p.Length - 2);
					}
					return p;
				}
			}

			public override string ToString()
			{
				AStringBuilder b = new AStringBuilder();
				b.Append(variable).Append(" ").Append(property);
				if (key != null)
				{
					b.Append(" *").Append(key).Append("*");
				}
				return b.ToString();
			}

			/// <summary>
			/// Only a pair at the very end of the text counts, so "a{}b" has no brackets.
			/// </summary>
			internal virtual bool hasBrackets(char open, char close)
			{
				return property != null && property.Length > 1 && property[property.Length - 1] == close && property[property.Length - 2] == open;
			}

			public virtual bool hasRoundBrackets()
			{
				return hasBrackets('(', ')');
			}

			public virtual bool hasSquareBrackets()
			{
				return hasBrackets('[', ']');
			}

			public virtual bool hasCurlyBrackets()
			{
				return hasBrackets('{', '}');
			}

			public virtual bool hasAngleBrackets()
			{
				return hasBrackets('<', '>');
			}

			public virtual bool hasBrackets()
			{
				return hasAngleBrackets() || hasCurlyBrackets() || hasRoundBrackets() || hasSquareBrackets();
			}

			public virtual bool hasKeyBrackets()
			{
				return hasCurlyBrackets();
			}

			/// <summary>
			/// Builds the map key from the first generic argument type of the member: long or
			/// nullable long is created from the raw key, any other type from the key converted to
			/// Int32. Without generic information the result is null.
			/// </summary>
			internal virtual object getMapKey(string text)
			{
				Type[] generics = variable.getGenerics(text);
				object key_ = null;
				if (generics != null && generics.Length != 0)
				{
					try
					{
						if (generics[0] == typeof(long?) || generics[0] == typeof(long))
						{
							key_ = Activator.CreateInstance(generics[0], key);
						}
						else
						{
							key_ = Activator.CreateInstance(generics[0], Convert.ToInt32(key));

						}
					}
					catch (Exception)
					{
						outerInstance.Logger.throwException("ERRORS DURING LOADING GENERIC KEY OF CLASS {0} " + "WITH CONSTRUCTOR VALUE {1}", generics[0].FullName, key_);
					}
				}
				return key_;
			}

			/// <summary>
			/// Reads the member by its bracket-free name, then applies the bracket rule to the
			/// result; a null member value is returned as null without any bracket checks.
			/// </summary>
			public virtual object get()
			{
				Logger logger = outerInstance.Logger;

				string key1 = SimpleProperty;

				object tmp = variable.getGetter(key1);
				if (tmp != null)
				{
					if (hasCurlyBrackets())
					{
						if (key == null)
						{
							logger.throwException("UNABLE TO CALL GETTER DUE PROPERTY \"{0}\" WITH CURLY" + " BRACKETS MUST HAVE A KEY VALUE!", this.property);
						}

						if (tmp is IDictionary)
						{
							IDictionary tmpv = (IDictionary) tmp;
							if (tmpv.Count > 0)
							{
								object key_ = getMapKey(key1);

								// An empty map gives null without building a key.
								tmp = tmpv[key_];
							}
							else
							{
								tmp = null;
							}
						}
						else
						{
							logger.throwException("UNABLE TO CALL GETTER DUE PROPERTY \"{0}\" WITH CURLY" + " BRACKETS KEY \"{1}\" MUST BE A MAP!", this.property, key);
						}
					}
					else if (hasSquareBrackets())
					{
						if (tmp is IList)
						{
							IList list = (IList)(tmp);
							// Square brackets select the first list element or the first map
							// value; an empty list gives null and an empty map leaves the map
							// itself as the result.
							tmp = list.Count > 0 ? list[0] : null;
						}
						else if (tmp is IDictionary)
						{
							IDictionary map = (IDictionary) tmp;
							if (map.Count != 0)
							{
								IEnumerator it = map.Values.GetEnumerator();
								it.MoveNext();
								tmp = it.Current;
							}
						}
						else
						{
							logger.throwException("UNABLE TO CALL GETTER DUE PROPERTY \"{0}\" WITH SQUARE" + " BRACKETS FOR FIRST ELEMENT MUST BE A MAP OR A COLLECTION!", this.property);
						}
					}
					else if (hasBrackets())
					{
						logger.throwException("UNABLE TO CALL GETTER DUE PROPERTY \"{0}\" HAS UNRECOGNIZED" + " BRACKETS!", this.property);
					}
				}
				return tmp;
			}

			/// <summary>
			/// Writes only plain members; any bracketed part is reported through throwException
			/// before the setter call.
			/// </summary>
			public virtual void set(object value)
			{
				if (hasBrackets())
				{
					outerInstance.Logger.throwException("UNABLE TO CALL SETTER DUE PROPERTY \"{0}\" HAS BRACKETS!", this.property);
				}
				variable.setSetter(this.property, value);
			}
		}

		/// <summary>
		/// Logger wrapper that filters by the ServiceContext encoder category mask, indents by
		/// stack depth and can mute exception logging.
		/// </summary>
		protected internal class EncoderLogger : Logger
		{
			private readonly BaseContext outerInstance;

			internal BaseContext context;
			internal bool exceptionEnabled;

			internal EncoderLogger(BaseContext outerInstance, Logger logger, BaseContext context) : base(logger.SourceID, logger.Filename)
			{
				this.outerInstance = outerInstance;
				this.context = context;
				this.exceptionEnabled = true;
				this.DeviceID = logger.DeviceID;
				this.InstanceID = logger.InstanceID;
			}

			public virtual void disableException()
			{
				this.exceptionEnabled = false;
			}

			public virtual void enableException()
			{
				this.exceptionEnabled = true;
			}

			/// <summary>
			/// Returns null when the category bit is not in the mask. With two variables on the
			/// stack, "x" becomes "\t\t&gt; x".
			/// </summary>
			internal virtual string getLogMessage(int category, object format, params object[] parameters)
			{
				if ((ServiceContext.EncoderCategoryMask & category) == 0)
				{
					return null;
				}

				String message = null;
				if (parameters != null && parameters.Length != 0)
				{
					message = System.String.Format(format.ToString(), parameters);
				}
				else
				{
					message = format.ToString();
				}

				AStringBuilder b = new AStringBuilder();
				for (int i = 0; i < context.stackThis.Count; i++)
				{
					b.Append("\t");
				}
				b.Append("> ").Append(message);
				return b.ToString();
			}

			/// <summary>
			/// Dummy messages are discarded entirely by this logger.
			/// </summary>
			public override void dummy(string format, params object[] parameters)
			{
			}

			/// <summary>
			/// Debug and info use category 4; error uses category 8.
			/// </summary>
			public override void debug(string format, params object[] parameters)
			{
				string message = getLogMessage(4, format, parameters);
				if (message != null)
				{
					base.dummy(message);
				}
			}

			public override void info(string format, params object[] parameters)
			{
				string message = getLogMessage(4, format, parameters);
				if (message != null)
				{
					base.info(message);
				}
			}

			public override void error(string format, params object[] parameters)
			{
				string message = getLogMessage(8, format, parameters);
				if (message != null)
				{
					base.error(message);
				}
			}

			/// <summary>
			/// While disabled, as during the mask lookup in getMask, exceptions are not logged.
			/// </summary>
			public override void exception(Exception ex)
			{
				if (!this.exceptionEnabled)
				{
					return;
				}
				base.exception(ex);
			}
		}
	}
}
