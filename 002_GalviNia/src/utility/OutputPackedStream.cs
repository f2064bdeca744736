/*
 * Sends each chunk from PackedWriter to a Stream through one of two inner writers picked at
 * construction. With codePoint set, IntWriter writes one byte per Unicode code point and keeps
 * only its low 8 bits; otherwise ByteWriter encodes the chunk as ISO-8859-1 bytes. flush and close
 * pass straight to the stream, while start and except do nothing, so callers learn of failures
 * only through the base class's Error flag and logging.
 */
using System.IO;
using TorneLor.utility;

namespace GalviNia.utility
{
	public class OutputPackedStream : PackedWriter
	{
		private readonly OutputWriter writer;

		public OutputPackedStream(Stream output, string text, bool close, bool codePoint) : base(text, close)
		{
			if (codePoint)
			{
				writer = new IntWriter(this, output);
			} else
			{
				writer = new ByteWriter(this, output);
			}
		}

		protected internal override void start()
		{
		}

		protected internal override void write(string message)
		{
			writer.execute(message);
		}

		protected internal override void flush()
		{
			writer.flush();
		}

		protected internal override void close()
		{
			writer.close();
		}

		protected internal override void except(System.Exception ex)
		{
		}

		private class IntWriter : OutputWriter
		{
			private readonly OutputPackedStream outerInstance;

			private readonly int MIN_SUPPLEMENTARY_CODE_POINT = 0x10000;

			internal IntWriter(OutputPackedStream outerInstance, Stream stream) : base(outerInstance, stream)
			{
				this.outerInstance = outerInstance;
			}

			protected internal override bool CodePoint => true;

			protected internal override void write(Stream stream, string text)
			{
				int length = text.Length;
				int lineLength = 0;
				int offset = 0;
				while (offset < length)
				{
					// ConvertToUtf32 joins a surrogate pair at offset into one value; for example,
					// 0x1F600 is written as the single byte 0x00 after the cast. A lone surrogate
					// makes it throw.
					int codePoint = char.ConvertToUtf32(text, offset);
					stream.WriteByte((byte)codePoint);
					// A supplementary code point takes two UTF-16 chars, so offset skips both.
					int chars = codePoint >= MIN_SUPPLEMENTARY_CODE_POINT ? 2 : 1;
					offset += chars;
					lineLength += chars;
					if (lineLength > 64)
					{
						lineLength = 0;
					}
				}
			}
		}

		private class ByteWriter : OutputWriter
		{
			private readonly OutputPackedStream outerInstance;

			internal ByteWriter(OutputPackedStream outerInstance, Stream stream) : base(outerInstance, stream)
			{
				this.outerInstance = outerInstance;
			}

			protected internal override bool CodePoint => false;

			protected internal override void write(Stream stream, string text)
			{
				byte[] bytes = StringHelperClass.GetBytes(text, "ISO-8859-1");
				stream.Write(bytes, 0, bytes.Length);
			}
		}

		/// <summary>
		/// Common base of the two writers: it holds the target stream, and execute forwards text to
		/// the subclass write.
		/// </summary>
		private abstract class OutputWriter
		{
			private readonly OutputPackedStream outerInstance;

			internal Stream stream;

			internal OutputWriter(OutputPackedStream outerInstance, Stream stream)
			{
				this.outerInstance = outerInstance;
				this.stream = stream;
			}

			public virtual Stream Stream
			{
				get => stream;
				set => stream = value;
			}


			public virtual void execute(string text)
			{
				write(stream, text);
			}

			public virtual void close()
			{
				// Disposing also closes the caller's stream; the base class reaches this only when
				// it was built with the close flag.
				stream.Dispose();
			}

			public virtual void flush()
			{
				stream.Flush();
			}

			protected internal abstract bool CodePoint {get;}
			protected internal abstract void write(Stream stream, string text);
		}
	}
}
