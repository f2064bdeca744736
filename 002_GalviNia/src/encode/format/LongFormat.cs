using System;
using System.Globalization;
using System.Text;

namespace GalviNia.encode.format
{
	/// <summary>
	/// Whole numbers as decimal text, and in binary as little-endian integers of the size of the
	/// field's device type (INT, LONG, LONG24 and LONGLONG signed, the others unsigned, FLOAT and
	/// DOUBLE as IEEE values). A device type without a size is written as text ending with '\0',
	/// which is how the binary decoder reads such fields.
	/// </summary>
	public class LongFormat : BaseFormat<long?>
	{
		private static readonly Encoding TEXT_ENCODING = Encoding.GetEncoding("ISO-8859-1");

		public override long? decodeText(string text)
		{
			if (text == null || text.Trim().Length == 0)
			{
				return null;
			}
			return long.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public override string encodeValue(long? value)
		{
			if (value == null)
			{
				return null;
			}
			return value.Value.ToString(CultureInfo.InvariantCulture);
		}

		public override long? decodeBytes(byte[] bytes, Property property)
		{
			if (bytes == null)
			{
				return null;
			}
			if (IDeviceType.getSizeOf(property.DeviceType) == 0)
			{
				return decodeText(toText(bytes));
			}
			return toNumber(bytes, property.DeviceType);
		}

		public override byte[] encodeBytes(long? value, Property property)
		{
			if (value == null)
			{
				return null;
			}
			if (IDeviceType.getSizeOf(property.DeviceType) == 0)
			{
				return toBytes(encodeValue(value));
			}
			return toBytes(value.Value, property.DeviceType);
		}

		internal static bool isSigned(int deviceType)
		{
			return deviceType == IDeviceType.INT_TYPE || deviceType == IDeviceType.LONG_TYPE || deviceType == IDeviceType.LONGLONG_TYPE || deviceType == IDeviceType.LONG24_TYPE;
		}

		internal static long toNumber(byte[] bytes, int deviceType)
		{
			if (deviceType == IDeviceType.FLOAT_TYPE || deviceType == IDeviceType.DOUBLE_TYPE)
			{
				return (long) Math.Round(toReal(bytes, deviceType));
			}
			int size = Math.Min(IDeviceType.getSizeOf(deviceType), bytes.Length);
			long value = 0;
			for (int i = 0; i < size; i++)
			{
				value |= ((long) bytes[i]) << (8 * i);
			}
			if (isSigned(deviceType) && size < 8)
			{
				int shift = 64 - 8 * size;
				value = (value << shift) >> shift;
			}
			return value;
		}

		internal static byte[] toBytes(long value, int deviceType)
		{
			if (deviceType == IDeviceType.FLOAT_TYPE || deviceType == IDeviceType.DOUBLE_TYPE)
			{
				return toBytes((double) value, deviceType);
			}
			byte[] bytes = new byte[IDeviceType.getSizeOf(deviceType)];
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = (byte) (value >> (8 * i));
			}
			return bytes;
		}

		internal static double toReal(byte[] bytes, int deviceType)
		{
			int size = IDeviceType.getSizeOf(deviceType);
			byte[] value = new byte[size];
			Array.Copy(bytes, 0, value, 0, Math.Min(size, bytes.Length));
			if (!BitConverter.IsLittleEndian)
			{
				Array.Reverse(value);
			}
			return deviceType == IDeviceType.FLOAT_TYPE ? BitConverter.ToSingle(value, 0) : BitConverter.ToDouble(value, 0);
		}

		internal static byte[] toBytes(double value, int deviceType)
		{
			byte[] bytes = deviceType == IDeviceType.FLOAT_TYPE ? BitConverter.GetBytes((float) value) : BitConverter.GetBytes(value);
			if (!BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}
			return bytes;
		}

		/// <summary>
		/// The text of a binary field: the characters before the first '\0'.
		/// </summary>
		internal static string toText(byte[] bytes)
		{
			int length = Array.IndexOf(bytes, (byte) 0);
			if (length < 0)
			{
				length = bytes.Length;
			}
			return TEXT_ENCODING.GetString(bytes, 0, length);
		}

		internal static byte[] toBytes(string text)
		{
			if (text == null)
			{
				return null;
			}
			return TEXT_ENCODING.GetBytes(text + "\0");
		}
	}
}
