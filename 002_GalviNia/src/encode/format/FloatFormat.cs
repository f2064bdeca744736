/*
 * Converts floats by passing to a DoubleFormat and narrowing the result, except when the float is
 * written as text.
 */
using System.Globalization;

namespace GalviNia.encode.format
{
	/// <summary>
	/// Single-precision numbers, read and written as DoubleFormat reads and writes them.
	/// </summary>
	public class FloatFormat : BaseFormat<float?>
	{
		private readonly DoubleFormat real = new DoubleFormat();

		public override float? decodeText(string text)
		{
			return (float?) real.decodeText(text);
		}

		public override string encodeValue(float? value)
		{
			// Formatting the float itself with "R" gives the float's shortest round-trip digits
			// rather than the longer digits of its widened double value.
			return value == null ? null : value.Value.ToString("R", CultureInfo.InvariantCulture);
		}

		public override float? decodeBytes(byte[] bytes, Property property)
		{
			return (float?) real.decodeBytes(bytes, property);
		}

		public override byte[] encodeBytes(float? value, Property property)
		{
			// Device types without a size are written from this class's own text, so the
			// '\0'-ended bytes hold the float's digits.
			if (value == null || IDeviceType.getSizeOf(property.DeviceType) == 0)
			{
				return value == null ? null : LongFormat.toBytes(encodeValue(value));
			}
			return real.encodeBytes(value, property);
		}
	}
}
