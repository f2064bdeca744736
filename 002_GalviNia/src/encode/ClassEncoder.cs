/*
 * Builds an object-valued property while encoding or decoding and runs the encoders of its own
 * fields. executeProcess reads the property's mask from the context and resolves the concrete
 * type, either the property's declared type or one returned by a factory. It then has the context
 * create the instance and makes it the current "this". IterateClassMaskEncoder runs each child
 * encoder selected by the mask against that instance. popThis then restores the enclosing object,
 * so push and pop must stay paired.
 */
namespace GalviNia.encode
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using TorneLor.utility;
	using GalviNia.utility;
	using IClassEncoder = GalviNia.encode.annotation.IClassEncoder;
	using IClassFactory = GalviNia.encode.annotation.IClassFactory;
	using Logger = GalviNia.logger.Logger;

	public class ClassEncoder : Encoder
	{
		/// <summary>
		/// Created on the first call to getDefinitionClass that needs it and reused on every later
		/// call, so one factory instance serves every message this encoder handles.
		/// </summary>
		private IClassFactory classFactory;

		/// <summary>
		/// Returns the property's declared type only when the annotation's factory key is empty;
		/// otherwise returns null, which tells getDefinitionClass and ToString that the type is
		/// chosen at run time.
		/// </summary>
		public override Type DefinitionClass
		{
			get
			{
				Type clazz = null;

				IClassEncoder annotation = getClassEncoder();
				if (annotation.FactoryKey.Equals("")) // NOT USING FACTORY. USE EMPIRIC CLASS.
				{
					clazz = Property.Type;
				}
				return clazz;
			}
		}

		public virtual IClassEncoder getClassEncoder()
		{
			return Property.ClassEncoder;
		}

		protected internal override void executeProcess(EncodingFactory factory, BaseContext context)
		{
			Logger logger = context.Logger;
			// With a fixed mask, a missing child encoder is always an error. With a variable mask
			// it is an error unless the mask is -1, the full mask, in which case running past the
			// last child just ends the iteration.
			long mask = -1;
			bool exception = false;
			if (Property.hasMask())
			{
				mask = context.getMask(Property);
				exception = true;
			}
			else
			{
				mask = context.getVariableMask(Property);
				if (mask != -1)
				{
					exception = true;
				}
			}

			List<Encoder> list = new List<Encoder>();
			Type definitionClass = getDefinitionClass(context);
			// A zero mask selects no children, so processing stops before any instance is created
			// and the field stays unset. Types that are generic Message<,> are exempt and still
			// get an instance.
			if (mask == 0 && !ClassUtility.isGenericAssignableFrom(definitionClass, typeof(GalviNia.message.Message<,>)))
			{
				logger.dummy("MASK HAS VALUE 0.");
				return;
			}

			// SETUP DEFINITION CLASS.
			MessageEncoder ann = factory.getMessageEncoder(definitionClass, context.MessageUtility);
			if (ann != null)
			{
				logger.dummy("LOAD DEFINITION \"{0}\" FOR CLASS {1}", ann, definitionClass.FullName);

				if (ann.ListChildren == null || ann.ListChildren.Count == 0)
				{
					// IF CLASS NOT CONTAIN ANY FIELD MUST DEFINE AN EMPTY LIST
					logger.info(string.Format("CLASS {0} DOES NOT CONTAIN ANY PROPERTIES! IT'S NORMAL?", definitionClass.FullName), definitionClass.FullName);
					ann = factory.getMessageEncoder(definitionClass, context.MessageUtility);
				}
				else
				{
					list.AddRange(ann.ListChildren);
				}
			}
			else
			{
				logger.throwException(string.Format("ERRORS DURING DISCOVERING CLASS {0} FOR FIELD {1} IN CLASS {2}", definitionClass.FullName, Property.ToString(), Property.ClassType.Name), definitionClass.FullName, Property.ToString(), Property.ClassType.Name);
			}

			// The context creates the instance and stores it in the field. Pushing it makes it the
			// target of every child encoder's setter until popThis brings back the enclosing
			// object.
			object instance = context.useClass(Property, definitionClass);

			context.pushThis(new Variable(instance));

			new IterateClassMaskEncoder(this, mask, exception, definitionClass, factory, context, list).execute();

			context.popThis();
		}

		public virtual Type getDefinitionClass(BaseContext context)
		{
			Logger logger = context.Logger;
			Type clazz = DefinitionClass;
			if (clazz == null)
			{
				IClassEncoder classAnnotation = getClassEncoder();

				// INSTANCE FACTORY IF NOT EXISTS.
				if (classFactory == null)
				{
					try
					{
                        classFactory = (IClassFactory)Activator.CreateInstance(getClassEncoder().Factory);
                    }
					catch (Exception ex)
					{
						logger.exception(ex);
						logger.throwException(string.Format("UNABLE TO LOAD FACTORY INSTANCE OF FIELD \"{0}\" IN CLASS {1}", Property.ToString(), Property.ClassType.Name), Property.ToString(), Property.ClassType.Name);
					}
				}

				string factoryKey = "";
				object key = null;
				factoryKey = classAnnotation.FactoryKey;
				// The key is the value the context already holds under the factory-key name, so
				// that field must be processed before this property. The factory maps the key to
				// the concrete type, and a null result is raised as an error.
				key = context.getGetter(factoryKey);
				clazz = classFactory.getClass(key);

				if (clazz == null)
				{
					logger.throwException(string.Format("UNABLE TO INSPECT CLASS OF FIELD \"{0}\" IN CLASS {1} ", Property, Property.ClassType.Name) + string.Format("WITH FACTORY KEY \"\"{0} AND KEY \"{1}\"", factoryKey, key), Property.ToString(), Property.ClassType.Name, factoryKey, key);
				}
			}
			return clazz;
		}

		public override string ToString()
		{
			string ret = null;
			// A type chosen by the factory prints as the property followed by the factory key
			// inside [? ?] markers, because the concrete type is not known until run time.
			if (DefinitionClass == null)
			{
				string factoryKey = getClassEncoder().FactoryKey;

				AStringBuilder builder = new AStringBuilder();
				builder.Append(Property).Append(" [?").Append(factoryKey).Append("?]");
				ret = builder.ToString();
			}
			else
			{
				ret = base.ToString();
			}
			return ret;
		}

		private sealed class IterateClassMaskEncoder : Encoder.IterateMaskEncoder
		{
			private readonly IList<Encoder> list;
			private Stopwatch stopWatch = new Stopwatch();
			private readonly long mask;
			private readonly ClassEncoder outerInstance;

			/// <summary>
			/// Keeps the child list taken from the definition class's message encoder, and passes
			/// null to the base in place of an encoder. FullMask tests the mask stored here.
			/// </summary>
			internal IterateClassMaskEncoder(ClassEncoder outerInstance, long mask, bool exception, System.Type invoker, EncodingFactory factory, BaseContext context, IList<Encoder> list) : base(null, mask, exception, invoker, factory, context)
			{
				this.outerInstance = outerInstance;
				this.list = list;
				this.mask = mask;
			}

			internal bool FullMask
			{
				get
				{
					return mask == -1;
				}
			}

			/// <summary>
			/// Called for each mask bit index. It returns true to stop the iteration, which happens
			/// when there is no child encoder at that index.
			/// </summary>
			protected internal override bool processBit(int index, long mask)
			{
				Encoder enc = getEncoder(index, mask);
				bool stop = enc == null;
				if (enc != null)
				{
					processEncoder(index, mask, enc, Factory, Context);
				}
				return stop;
			}

			private void processEncoder(int index, long mask, Encoder encoder, EncodingFactory factory, BaseContext context)
			{
				encoder.executeProcess(factory, context);
			}

			private Encoder getEncoder(int index, long mask)
			{
				Logger logger = Logger;
				Encoder encoder = null;
				try
				{
					encoder = list[index];
				}
				catch (Exception ex)
				{
					// Example: with a full mask of -1 over three children, index 3 is out of
					// range, the lookup fails and the iteration ends quietly. With a fixed or
					// non-full variable mask, the same miss is raised as an error.
					if (Exception && !FullMask)
					{
						logger.exception(ex);
						logger.throwException(string.Format("ENCODER INDEX-%d DOES NOT EXIST FOR MASK {0} IN CLASS {1}", mask.ToString("x"), this.Invoker.Name), index, mask.ToString("x"), this.Invoker.Name);
					}
					encoder = null;
				}
				return encoder;
			}
		}
	}

}
