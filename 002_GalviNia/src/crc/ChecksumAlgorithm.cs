using System.Text;

namespace GalviNia.crc
{
	/// <summary>
	/// Base of the checksums of the protocol: a text is checked on its ISO-8859-1 bytes, the
	/// 8-bit characters the messages travel as.
	/// </summary>
	public abstract class ChecksumAlgorithm : IChecksumAlgorithm<int?>
	{
		private static readonly Encoding TEXT_ENCODING = Encoding.GetEncoding("ISO-8859-1");

		public virtual int? calculate(string text)
		{
			if (text == null)
			{
				return null;
			}
			return calculate(TEXT_ENCODING.GetBytes(text));
		}

		public abstract int? calculate(byte[] bytes);
	}
}
