/*
 * Runs one encoder node and prints its subtree as text. execute wraps executeProcess and hands any
 * exception to the context together with the node's Property. A node with no Property does
 * nothing. The Variable overload first moves the variable forward and runs only when an element
 * was left. GetEncoderAnnotation reads the IEncoder attribute from the node's reflected field.
 */
using System;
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
	
	public abstract partial class Encoder
	{
		public virtual string Label {get; set;}

		public virtual Type Invoker {get;}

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
					context.exception(property, e);
				}
			}
		}

		public virtual void execute(EncodingFactory factory, BaseContext context, Variable variable)
		{
			// hasNext consumes one element, so each call moves the variable forward by one. Once
			// the elements run out, the call does nothing.
			if (variable.hasNext())
			{
				execute(factory, context);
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
					// Each child's own lines get two more leading spaces, so depth shows as
					// indentation: a grandchild's lines start with four spaces.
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
