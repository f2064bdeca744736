namespace GalviNia.crc
{
	/// <summary>
	/// CRC-16/MODBUS (reflected polynomial 0xA001, initial value 0xFFFF, no final xor), the CRC of
	/// the devices' Modbus links, given as a value from 0 to 0xFFFF; "123456789" gives 0x4B37.
	/// </summary>
	public class CRC16 : ChecksumAlgorithm
	{
		public override int? calculate(byte[] bytes)
		{
			if (bytes == null)
			{
				return null;
			}
			int crc = 0xFFFF;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
				}
			}
			return crc;
		}
	}
}
