/*
 * Builds a collection-valued property and processes its elements. The loop count and an optional
 * mask come from the context. The context creates the collection and pushes it as "this". For each
 * element, a non-primitive child gets its own instance pushed on top. The child encoders whose
 * mask bit is set then run, and each push is matched by a pop.
 */
namespace GalviNia.encode
{
	using System;
	using System.Collections.Generic;
	using ICollectionEncoder = GalviNia.encode.annotation.ICollectionEncoder;

	public class CollectionEncoder : Encoder
	{
		public override System.Type DefinitionClass
		{
			get
			{
				return getCollectionEncoder().Value;
			}
		}

		protected internal override void executeProcess(EncodingFactory factory, BaseContext context)
		{

			long size = context.getLoop(Property);

			long mask = -1;

			if (Property.hasMask())
			{
				mask = context.getMask(Property);
			}

			if (size < 0)
			{
				context.Logger.throwException(string.Format("UNABLE FIND ITERATION SIZE OF FIELD \"{0}\"", Property) + string.Format(" IN CLASS {0}", Property.ClassType.Name), Property.ToString(), Property.ClassType.Name);
			}

			// A zero size or a zero mask returns before any collection is created, so the field
			// stays unset.
			if (size == 0 || mask == 0)
			{
				return;
			}

			// DEF CLASS NOT USED!
			Type clazz = getCollectionEncoder().Collection;
			// The collection instance is always created from the property's declared type, not
			// from the annotation's collection type.
			clazz = Property.Type; // * SUBSTITUIDO POR TIPO DE FIELD!

			object instance = context.useCollection(Property, clazz);

			context.pushThis(new Variable(instance));

			if (!context.useFastBinTrack(Property))
			{
				IList<Encoder> list = ListChildren;
				for (;size > 0;size--) // ARRAY DIMENSION.
				{
					if (!ChildPrimitive) // SE ENCODER FILHO É CLASSE (NODE) NOVO
											// ROOT E POP CONTEXT ADICIONADO
											// DEPOIS DO O PARSER
					{
						Type clzz = DefinitionClass;
						object value = context.iterateClass(Property, clzz);
						context.pushThis(new Variable(value, mask));
					}
					if (list != null && list.Count > 0)
					{
						Variable var = context.peekThis();
						int i = 0;
						foreach (Encoder enc in list)
						{
							// Child i runs only when bit i of the mask is set. For example, mask 5
							// (binary 101) runs children 0 and 2, and mask -1 runs them all.
							long n = (long)System.Math.Pow(2, i);
							if ((mask & n) != 0)
							{
								// The current mask is reset before each child runs, so a bit set
								// by one child does not carry over to the next.
								var.CurrentMask = 0;
								enc.executeProcess(factory, context);
							}
							i++;
						}
					}
					if (!ChildPrimitive)
					{
						context.popThis();
					}
				}
			}
			context.popThis();
		}

		public virtual ICollectionEncoder getCollectionEncoder()
		{
			return Property.CollectionEncoder;
		}
	}

}
