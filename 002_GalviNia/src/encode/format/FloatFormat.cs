using System;
using System.Globalization;

namespace GalviNia.encode.format
{
	/// <summary>
	/// Single-precision numbers, written as DoubleFormat writes them.
	/// </summary>
	public class FloatFormat : BaseFormat<float?>
	{
		public override float? decodeText(string text)
		{
			if (text == null || text.Trim().Length == 0)
			{
				return null;
			}
			return float.Parse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public override string encodeValue(float? value)
		{
			if (value == null)
			{
				return null;
			}
			return value.Value.ToString("R", CultureInfo.InvariantCulture);
		}

		public override float? decodeBytes(byte[] bytes, Property property)
		{
			if (bytes == null)
			{
				return null;
			}
			int deviceType = property.DeviceType;
			if (IDeviceType.getSizeOf(deviceType) == 0)
			{
				return decodeText(LongFormat.toText(bytes));
			}
			if (deviceType == IDeviceType.FLOAT_TYPE || deviceType == IDeviceType.DOUBLE_TYPE)
			{
				return (float) LongFormat.toReal(bytes, deviceType);
			}
			return LongFormat.toNumber(bytes, deviceType);
		}

		public override byte[] encodeBytes(float? value, Property property)
		{
			if (value == null)
			{
				return null;
			}
			int deviceType = property.DeviceType;
			if (IDeviceType.getSizeOf(deviceType) == 0)
			{
				return LongFormat.toBytes(encodeValue(value));
			}
			if (deviceType == IDeviceType.FLOAT_TYPE || deviceType == IDeviceType.DOUBLE_TYPE)
			{
				return LongFormat.toBytes((double) value.Value, deviceType);
			}
			return LongFormat.toBytes((long) Math.Round(value.Value), deviceType);
		}
	}
}
