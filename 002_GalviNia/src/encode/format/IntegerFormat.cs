using System.Globalization;

namespace GalviNia.encode.format
{
	/// <summary>
	/// 32-bit numbers, written as LongFormat writes them; an unsigned 32-bit device value above
	/// the int range comes back as the negative int of the same bits.
	/// </summary>
	public class IntegerFormat : BaseFormat<int?>
	{
		public override int? decodeText(string text)
		{
			if (text == null || text.Trim().Length == 0)
			{
				return null;
			}
			return int.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public override string encodeValue(int? value)
		{
			if (value == null)
			{
				return null;
			}
			return value.Value.ToString(CultureInfo.InvariantCulture);
		}

		public override int? decodeBytes(byte[] bytes, Property property)
		{
			if (bytes == null)
			{
				return null;
			}
			if (IDeviceType.getSizeOf(property.DeviceType) == 0)
			{
				return decodeText(LongFormat.toText(bytes));
			}
			return unchecked((int) LongFormat.toNumber(bytes, property.DeviceType));
		}

		public override byte[] encodeBytes(int? value, Property property)
		{
			if (value == null)
			{
				return null;
			}
			if (IDeviceType.getSizeOf(property.DeviceType) == 0)
			{
				return LongFormat.toBytes(encodeValue(value));
			}
			return LongFormat.toBytes((long) value.Value, property.DeviceType);
		}
	}
}
