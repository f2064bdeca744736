using System;
using GalviNia.encode;
using GalviNia.logger;
using TorneLor.io;
using GalviNia.utility;

namespace GalviNia {
	namespace message {
		/// <summary>
		/// A converter to a Header to another text.
		/// </summary>
		public class HeaderConverter<M, H> : IFileConverter<M, H> where M : Message<H, M> where H : Header<M, H> {

			/// <summary>
			/// The XML encoding factory
			/// </summary>
			private readonly EncodingFactory factory;

			/// <summary>
			/// The header class to convert
			/// </summary>
			private readonly Type headerClass;

			/// <summary>
			/// The logger outside the encoding
			/// </summary>
			private readonly Logger logger;


			public HeaderConverter(Type headerClass) {
				this.factory = new EncodingFactory();
				this.headerClass = headerClass;
				// A single logger serves every convert call made through this instance.
				this.logger = new Logger(8192, "HeaderConverter");
			}

			/// <summary>
			/// Converts a text
			/// </summary>
			public virtual H convert(string text, int row) {
				// Returns default(H) on any exception, on an incomplete decode, or when the
				// decoded header carries no message. Callers therefore see null rather than an
				// error.
				H header;
				header = default(H);
				try {
					// The text is passed through removeTx before decoding.
					text = EncoderUtility.removeTx(text);
					DecodeContext<H,M> context = new DecodeContext<H,M>(text, logger);
					factory.getMessageEncoder(headerClass, null).execute(factory, context);
					header = context.Output;
					if (!context.Complete) {
						header = default(H);
					} else if (header != null && header.Message == null) {
						header = default(H);
					}
				} catch (Exception) {
					header = default(H);
				}
				return header;
			}

			/// <summary>
			/// Converts a Header to text
			/// </summary>
			public virtual string text(H element) {
				// Gives null when the header type has no encoder, because MessageAsText does.
				return element.MessageAsText;
			}

		}

	}
}
