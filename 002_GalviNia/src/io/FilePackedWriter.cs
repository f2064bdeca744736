using System;
using System.IO;
using System.Text;
using TorneLor.io;
using GalviNia.utility;

namespace GalviNia.io
{
	/// <summary>
	/// Writes a text into a file in packs through PackedWriter, appending or replacing the file,
	/// one byte per character (ISO-8859-1, the encoding FileIO reads with) or one byte per code
	/// point. The file is opened on start, its folders created if missing, and always closed.
	/// </summary>
	public class FilePackedWriter : PackedWriter
	{
		private const int MIN_SUPPLEMENTARY_CODE_POINT = 0x10000;

		private readonly AFile file;
		private readonly bool codePoint;
		private readonly bool append;
		private Stream stream;

		public FilePackedWriter(string text, AFile file, bool codePoint, bool append) : base(text, true)
		{
			this.file = file;
			this.codePoint = codePoint;
			this.append = append;
		}

		protected internal override void start()
		{
			AFile parent = file.getParentFile();
			if (parent != null)
			{
				parent.mkdirs();
			}
			stream = file.OpenFile(true, append);
			if (stream == null)
			{
				throw new IOException("UNABLE TO OPEN FILE " + file);
			}
			if (!append)
			{
				stream.SetLength(0);
			}
		}

		protected internal override void write(string message)
		{
			if (codePoint)
			{
				int offset = 0;
				while (offset < message.Length)
				{
					int point = char.ConvertToUtf32(message, offset);
					stream.WriteByte((byte)point);
					offset += point >= MIN_SUPPLEMENTARY_CODE_POINT ? 2 : 1;
				}
			}
			else
			{
				byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(message);
				stream.Write(bytes, 0, bytes.Length);
			}
		}

		protected internal override void flush()
		{
			if (stream != null)
			{
				stream.Flush();
			}
		}

		protected internal override void close()
		{
			if (stream != null)
			{
				stream.Dispose();
				stream = null;
			}
		}

		/// <summary>
		/// A failed write still releases the file, so the next write can open it again.
		/// </summary>
		protected internal override void except(Exception ex)
		{
			close();
		}
	}
}
