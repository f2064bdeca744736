/*
 * Encodes a whole message rooted at a header object. execute calls startEncoding and makes the
 * header returned by useHeader the root this for the encoder tree, then calls endEncoding. If any
 * step throws, the exception goes to context.exception and then errorEncoding is called.
 */
using System;
using System.Text;
using TorneLor.utility;
using GalviNia.encode.annotation;
using GalviNia.logger;
using GalviNia.utility;

namespace GalviNia.encode
{


	public class MessageEncoder : Encoder
	{

		private readonly Type _headerClass;
		
		private HashMap<string, Encoder> _mapEncoders;

		public MessageEncoder(Type headerClass)
		{
			_headerClass = headerClass;
			_mapEncoders = new HashMap<string, Encoder>();
		}

		public virtual HashMap<string, Encoder> MapEncoders
		{
			get
			{
				return _mapEncoders;
			}
			set
			{
				_mapEncoders = value;
			}
		}


		public virtual void execute(EncodingFactory factory, BaseContext context)
		{
			try
			{
				context.startEncoding();
				object header = context.useHeader(_headerClass);

				context.pushThis(new Variable(header));
				executeProcess(factory, context);
				context.popThis();
				context.endEncoding();
			}
			catch (Exception e)
			{
				context.exception(e);
				context.errorEncoding();
			}
		}

		public override string ToString()
		{
			AStringBuilder sb = new AStringBuilder();
			// The header type name is put in front of the tree dump.
			sb.Append("(").Append(_headerClass.Name).Append(")");
			sb.Append(base.ToString());
			return sb.ToString();
		}

	}

}
