/*
 * Byte-array search behind takeBinaryTarget: it matches single marker bytes, collects bytes in a
 * ByteContainer and logs results as hex. Because byte is a value type, the null checks in
 * SearchTarget never hold, so a byte search always waits for startTarget first.
 */
using TorneLor.utility;

namespace GalviNia.io
{
	using System.IO;
	using GalviNia.logger;
	internal class SearchByteTarget : SearchTarget<byte, byte[]>
	{

		public SearchByteTarget(ChannelIO channel, Stream input) : base(channel, input)
		{
		}

		protected internal override void startLooping(byte target)
		{
		}

		protected internal override void changeTarget(byte target)
		{
		}

		protected internal override void endLooping(DataContainer<byte[]> buffer)
		{
		}

		/// <summary>
		/// data is cut to its low 8 bits before the comparison.
		/// </summary>
		protected internal override bool isTarget(DataContainer<byte[]> buffer, int data, byte target)
		{
			return target == (byte) data;
		}

		protected internal override DataContainer<byte[]> initContainer(DataContainer<byte[]> container, byte target)
		{
			if (container == null)
			{
				return new ByteContainer();
			}

			container.clear(new[] { target });
			return container;
		}

		protected internal override string toResultString(byte[] result)
		{
			if (result == null)
			{
				return null;
			}
			return StringUtility.formatHexByteArray(result, "", true);
		}
	}

}
