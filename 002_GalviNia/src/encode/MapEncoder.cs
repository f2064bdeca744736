/*
 * Encodes a map-valued property by walking its mask bit by bit. executeProcess returns at once on
 * a zero mask. Otherwise it gets the map and its values collection from the context and pushes the
 * map as the current this. IterateMapMaskEncoder pushes the collection above the map. For each bit
 * it runs the child encoders chosen by the value mask, takes the first collection value and hands
 * it to useMapEntry. Each step leaves the this stack as it found it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalviNia.encode.annotation;
using GalviNia.logger;
namespace GalviNia.encode
{

	using IMapEncoder = GalviNia.encode.annotation.IMapEncoder;

	public class MapEncoder : Encoder
	{
		public override Type DefinitionClass
		{
			get
			{
				return getMapEncoder().Value;
			}
		}

		public class IterateMapMaskEncoder : Encoder.IterateMaskEncoder
		{
			private readonly MapEncoder outerInstance;


			internal Encoder encoder;
			internal bool hasValueMask;
			internal Variable thisCollection;
			internal Variable thisMap;

			public IterateMapMaskEncoder(MapEncoder outerInstance, long mask, bool exception, Type definitionClass, EncodingFactory factory, BaseContext context, Encoder encoder, Variable thisMap, Variable thisCollection, bool hasValueMask) : base(outerInstance, mask, exception, definitionClass, factory, context)
			{
				this.outerInstance = outerInstance;
				this.encoder = encoder;
				this.thisMap = thisMap;
				this.thisCollection = thisCollection;
				this.hasValueMask = hasValueMask;
			}

			internal virtual Type DefinitionClass
			{
				get
				{
					return Invoker;
				}
			}

			internal virtual Property Property
			{
				get
				{
					return encoder.Property;
				}
			}

			public override void execute()
			{
				// pushThis must hand back the map Variable that executeProcess pushed. Anything
				// else means the this stack was already out of balance before iteration began.
				object current = Context.pushThis(thisCollection);
				if (!ReferenceEquals(current, thisMap))
				{
					Logger.throwException(string.Format("(this) CONTEXT CORRUPTED BEFORE EXECUTE! EXPECTED Map BUT FOUND {0}", current.GetType().FullName), current.GetType().FullName);
				}
				base.execute();
				Context.popThis();
			}

			protected internal override bool processBit(int index, long mask)
			{
				BaseContext context = Context;
				Property property = Property;
				// -1 has every bit set, so without a value mask every child is selected.
				long valueMask = -1;
				if (hasValueMask)
				{
					valueMask = context.getValueMask(property, mask);
				}
				if (valueMask == 0)
				{
					return false;
				}

				// For non-primitive children a new element is created for this entry and pushed
				// with its value mask, so the children write into it.
				if (!encoder.ChildPrimitive)
				{
					object newElement = context.iterateClass(property, DefinitionClass);
					object current = context.pushThis(new Variable(newElement, valueMask));
					if (!ReferenceEquals(current, thisCollection))
					{
						Logger.throwException(string.Format("(this) CONTEXT CORRUPTED BEFORE EXECUTE! EXPECTED Collection BUT FOUND {0}", current.GetType().FullName), current.GetType().FullName);
					}
				}
				executeListChildren(encoder.ListChildren, valueMask, mask);

				if (!encoder.ChildPrimitive)
				{
					context.popThis();
				}

				// One value is taken from the front of the collection per processed bit. The
				// collection is popped so the map is current while useMapEntry stores the entry,
				// then pushed back for the next bit.
				object value = thisCollection.remove(0);
				Context.popThis();

				context.useMapEntry(property, mask, value);
				Context.pushThis(thisCollection);
				return false;
			}

			internal virtual void executeListChildren(IList<Encoder> list, long valueMask, long mask)
			{
				if (list == null || list.Count == 0)
				{
					return;
				}

				BaseContext context = Context;
				EncodingFactory factory = Factory;

				Variable thisVariable = context.peekThis();
				int index = 0;
				foreach (Encoder encoderChild in list)
				{
					// Child i is selected by bit i of the value mask, and the loop stops once no
					// higher bit can be set. For value mask 5 (binary 101), children 0 and 2 run,
					// and the loop ends at index 3 because 5 <= 8. A negative mask such as -1
					// never stops early.
					long valueMaskChild = (long) System.Math.Pow(2, index);
					if ((valueMask & valueMaskChild) != 0)
					{
						thisVariable.CurrentMask = mask;
						encoderChild.executeProcess(factory, context);
					}
					index++;
					if (valueMask > 0 && valueMask <= valueMaskChild)
					{
						break;
					}
				}

			}
		}

		public virtual IMapEncoder getMapEncoder()
		{
			return Property.MapEncoder;
		}

		protected internal override void executeProcess(EncodingFactory factory, BaseContext context)
		{
			long mask = context.getMask(Property);

			bool hasValueMask = Property.hasValueMask();

			if (mask == 0)
			{
				return;
			}

			Type mapClass = getMapEncoder().Map;
			mapClass = Property.Type;

			IDictionary iterateMap = context.useMap(Property, mapClass);
			ICollection iterateCollection = context.useMapValues(Property);
			Variable thisMap = new Variable(iterateMap);
			Variable thisCollection = new Variable(iterateCollection);

			context.pushThis(thisMap);

			Type definitionClazz = getMapEncoder().Value;
			(new IterateMapMaskEncoder(this, mask, true, definitionClazz, factory, context, this, thisMap, thisCollection, hasValueMask)).execute();
			context.popThis();
		}
	}

}
