/*
 * Converts Range values between "start-end" text and bytes. Text is split at the first separator
 * after the first character, so a leading minus is read as a sign. A sized device type splits into
 * two equal little-endian halves, each read unsigned. A device type without a size falls back to
 * LongFormat's '\0'-ended text.
 */
using System.Globalization;
using GalviNia.message;

namespace GalviNia.encode.format
{
	/// <summary>
	/// Inclusive ranges as the text "start-end" (a single number is a range of one; an empty side
	/// is null). In binary a sized device type holds start and end as two unsigned little-endian
	/// halves; a type without a size carries the text ending with '\0'.
	/// </summary>
	public class RangeFormat : BaseFormat<Range>
	{
		private const char SEPARATOR = '-';

		public override Range decodeText(string text)
		{
			if (text == null || text.Trim().Length == 0)
			{
				return null;
			}
			text = text.Trim();
			Range range = new Range();
			// Searching from index 1 lets "-5-7" read start -5 and end 7, while "-5" alone is a
			// range of one value, -5.
			int index = text.IndexOf(SEPARATOR, 1);
			if (index < 0)
			{
				range.Start = parse(text);
				range.End = range.Start;
			}
			else
			{
				range.Start = parse(text.Substring(0, index));
				range.End = parse(text.Substring(index + 1));
			}
			return range;
		}

		public override string encodeValue(Range value)
		{
			if (value == null)
			{
				return null;
			}
			// Both sides are always written, so a range of one value 4 gives "4-4".
			return format(value.Start) + SEPARATOR + format(value.End);
		}

		public override Range decodeBytes(byte[] bytes, Property property)
		{
			if (bytes == null)
			{
				return null;
			}
			int half = IDeviceType.getSizeOf(property.DeviceType) / 2;
			if (half == 0)
			{
				return decodeText(LongFormat.toText(bytes));
			}
			Range range = new Range();
			// With a four-byte device type, half is 2, so bytes 01 00 02 00 give start 1 and end
			// 2.
			range.Start = (int) toHalf(bytes, 0, half);
			range.End = (int) toHalf(bytes, half, half);
			return range;
		}

		public override byte[] encodeBytes(Range value, Property property)
		{
			if (value == null)
			{
				return null;
			}
			int size = IDeviceType.getSizeOf(property.DeviceType);
			int half = size / 2;
			if (half == 0)
			{
				return LongFormat.toBytes(encodeValue(value));
			}
			byte[] bytes = new byte[size];
			// A null side is written as zero.
			long start = value.Start ?? 0;
			long end = value.End ?? 0;
			for (int i = 0; i < half; i++)
			{
				// Each side keeps only its low half bytes; with two-byte halves, a start of 300
				// (0x012C) is written 2C 01.
				bytes[i] = (byte) (start >> (8 * i));
				bytes[half + i] = (byte) (end >> (8 * i));
			}
			return bytes;
		}

		private static long toHalf(byte[] bytes, int offset, int length)
		{
			long value = 0;
			for (int i = 0; i < length; i++)
			{
				value |= ((long) bytes[offset + i]) << (8 * i);
			}
			return value;
		}

		private static int? parse(string text)
		{
			text = text.Trim();
			if (text.Length == 0)
			{
				return null;
			}
			return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		private static string format(int? value)
		{
			return value == null ? "" : value.Value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
