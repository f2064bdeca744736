using System;
using System.Globalization;

namespace GalviNia.encode.format
{
	/// <summary>
	/// Real numbers as invariant text ('.' or ',' read as the decimal point), and in binary as an
	/// IEEE value for FLOAT and DOUBLE device types or as a rounded whole number for the integer
	/// ones.
	/// </summary>
	public class DoubleFormat : BaseFormat<double?>
	{
		public override double? decodeText(string text)
		{
			if (text == null || text.Trim().Length == 0)
			{
				return null;
			}
			return double.Parse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public override string encodeValue(double? value)
		{
			if (value == null)
			{
				return null;
			}
			return value.Value.ToString("R", CultureInfo.InvariantCulture);
		}

		public override double? decodeBytes(byte[] bytes, Property property)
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
				return LongFormat.toReal(bytes, deviceType);
			}
			return LongFormat.toNumber(bytes, deviceType);
		}

		public override byte[] encodeBytes(double? value, Property property)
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
				return LongFormat.toBytes(value.Value, deviceType);
			}
			return LongFormat.toBytes((long) Math.Round(value.Value), deviceType);
		}
	}
}
