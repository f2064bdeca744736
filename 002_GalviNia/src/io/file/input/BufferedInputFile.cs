/*
 * Input file that loads the whole file into memory and hashes it during process, then serves reads
 * from that array.
 */
using System;
using TorneLor.io;
using TorneLor.util;

namespace GalviNia.io.file.input
{
	public class BufferedInputFile : InputFile
	{
		protected internal byte[] bytes;

		public BufferedInputFile(AFile file, int packetSize) : base(file, packetSize)
		{
		}

		public override void process()
		{
			base.process();
			bytes = new byte[Size];
			bytes = File.ReadAllBytes(file);
		    hash = DigestorMD5.digestMD5(file);
			GC.Collect();
		}		

		public override int read(byte[] b, int off, int len)
		{
			if (off >= size)
			{
				return -1;
			}
			// Reads past the end are clamped: with size 100, off 80 and len 50, only 20 bytes are
			// copied into b from index 0.
			if (off + len > size)
			{
				len = (int)(size - off);
			}
			if (len <= 0)
			{
				return 0;
			}
			Array.Copy(bytes, off, b, 0, len);
			return len;
		}

		public override void close()
		{
			base.close();
			bytes = null;
		}
	}
}
