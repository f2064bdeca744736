/*
 * Collects bytes for SearchByteTarget in a MemoryStream. Each value is stored as its low 8 bits,
 * and clear swaps in a new stream that already holds the given bytes. Result returns a new copy
 * each time.
 */
using System.IO;
using TorneLor.utility;

namespace GalviNia.io
{
	internal class ByteContainer : DataContainer<byte[]>
	{
		private MemoryStream byteStream;

		public override int Length
		{
			get
			{
				return (int) byteStream.Length;
			}
		}
		
		public override byte[] Result
		{
			get
			{
				return byteStream.ToArray();
			}
		}

		public ByteContainer()
		{
			byteStream = new MemoryStream();
		}

		public override void clear(byte[] data)
		{
			byteStream = new MemoryStream();
			byteStream.Write(data, 0, data.Length);
		}

		public override void appendData(int value)
		{
			byteStream.WriteByte((byte) value);
		}

		public override string ToString()
		{
			return StringUtility.formatHexByteArray(this.Result, "", true);
		}
	}
}
