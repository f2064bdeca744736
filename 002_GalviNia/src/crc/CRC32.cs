namespace GalviNia.crc
{
	/// <summary>
	/// Standard CRC-32 (IEEE 802.3: reflected polynomial 0xEDB88320, initial value and final xor
	/// 0xFFFFFFFF), given as the signed 32-bit value the headers carry; "123456789" gives
	/// 0xCBF43926.
	/// </summary>
	public class CRC32 : ChecksumAlgorithm
	{
		private static readonly uint[] TABLE = createTable();

		private static uint[] createTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				}
				table[n] = c;
			}
			return table;
		}

		public override int? calculate(byte[] bytes)
		{
			if (bytes == null)
			{
				return null;
			}
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes)
			{
				crc = TABLE[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return unchecked((int) (crc ^ 0xFFFFFFFF));
		}
	}
}
