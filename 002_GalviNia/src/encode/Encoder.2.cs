using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TorneLor.utility;
using GalviNia.encode.annotation;
using GalviNia.encode.format;
using GalviNia.logger;
using GalviNia.utility;

namespace GalviNia.encode
{
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	
	/// <summary>
	/// Base of the encoder tree: each node binds one property and may hold child encoders that run
	/// under it.
	/// </summary>
	public abstract class Encoder
	{
		public virtual string Label {get; set;}

		public virtual Type Invoker {get;}

		public virtual Type DefinitionClass
		{
			get
			{
				IEncoder annotationEncoder = GetEncoderAnnotation();
				if (annotationEncoder != null)
				{
					return annotationEncoder.Value;
				}
				return null;
			}
		}

		public virtual IList<Encoder> ListChildren {get; set; }

		public virtual Property Property {get; set; }

		public virtual bool ChildPrimitive
		{
			get
			{
				return Property is Primitive;
			}
		}
		
		protected internal virtual void executeProcess(EncodingFactory factory, BaseContext context)
		{
		}

		

		public virtual IEncoder GetEncoderAnnotation()
		{
			Property property = Property;
			return property == null || property.getProperty() == null ? null : property.getProperty().GetCustomAttribute<IEncoder>();
		}

		public virtual void execute(EncodingFactory factory, BaseContext context)
		{
			Property property = Property;
			if (property != null)
			{
				try
				{
					executeProcess(factory, context);
				}
				catch (Exception e)
				{
					// Failures are reported to the context against the property, so a failing node
					// does not stop its siblings; nodes without a property do nothing.
					context.exception(property, e);
				}
			}
		}

		public virtual void execute(EncodingFactory factory, BaseContext context, Variable variable)
		{
			// Runs once only if the variable has another element, which also moves its position
			// forward.
			if (variable.hasNext())
			{
				execute(factory, context);
			}
		}

		public class IterateMaskEncoder
		{
			private readonly Encoder outerInstance;


			internal readonly BaseContext Context;
			internal readonly Type Definition;
			internal readonly EncodingFactory Factory;
			internal readonly bool Mandatory;

			internal long Mask;

			public IterateMaskEncoder(Encoder outerInstance, long mask, bool mandatory, Type definition, EncodingFactory factory, BaseContext context)
			{
				this.outerInstance = outerInstance;
				Mask = mask;
				Mandatory = mandatory;
				Definition = definition;
				Factory = factory;
				Context = context;
			}

			/// <summary>
			/// Visits the set bits from lowest to highest, e.g. mask 5 calls processBit for 1 then
			/// 4, and stops once the bit value exceeds the mask or processBit returns true.
			/// </summary>
			public virtual void execute()
			{
				int index = 0;

				do
				{
					long valueMask = (long) System.Math.Pow(2, index);

					if ((Mask & valueMask) != 0)
					{
						if ((processBit(index, valueMask)))
						{
							return;
						}
					}

					if (valueMask > Mask)
					{
						break;
					}
					index++;
				} while (true);

			}

			internal virtual Type Invoker
			{
				get
				{
					return Definition;
				}
			}

			protected internal virtual bool processBit(int index, long mask)
			{
				return false;
			}
		}
		
		
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			if (Invoker != null)
			{
				builder.Append(" INVOKER(").Append(Invoker.Name).Append(") ");
			}

			Property property = Property;
			if (property != null)
			{
				builder.Append("PROPERTY:").Append(property);
			}
			builder.Append(" {\n");

			if (ListChildren != null)
			{
				foreach (Encoder encoder in ListChildren)
				{
					foreach (string line in encoder.ToString().Split('\n'))
					{
						builder.Append("  ").Append(line).Append("\n");
					}
				}
			}

			builder.Append("}");

			return builder.ToString();
		}
	}

}
