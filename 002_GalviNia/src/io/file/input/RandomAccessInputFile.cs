/*
 * Input file that hashes the file during process and then keeps one stream open. It tracks the
 * stream position so that consecutive packet reads avoid a seek.
 */
using System;
using System.IO;
using TorneLor.io;
using TorneLor.util;

namespace GalviNia.io.file.input
{
	public class RandomAccessInputFile : InputFile
	{
		private long pointerPosition;
		private Stream stream;

		public RandomAccessInputFile(AFile file, int packetSize) : base(file, packetSize)
		{
		}

		public override void process()
		{
			base.process();
		    hash = DigestorMD5.digestMD5(file);
			GC.Collect();
			try
			{
				stream = file.OpenFile(false);
			}
			catch (Exception)
			{
			}
		}

		public override int read(byte[] b, int off, int len)
		{
			// A seek happens only when the requested offset differs from where the previous read
			// ended.
			if (pointerPosition != off)
			{
				stream.Seek(off, SeekOrigin.Begin);
				pointerPosition = off;
			}
			int readBytes = stream.Read(b, 0, packetSize);
			if (readBytes > 0)
			{
				pointerPosition += readBytes;
			}
			return readBytes;
		}

		public override void close()
		{
			// Exceptions during disposal are swallowed, and base.close runs only if disposal
			// succeeds.
			try
			{
				stream.Dispose();
                stream = null;
				base.close();
			}
			catch (Exception)
			{
			}
		}
	}
}
