using System;
using System.Globalization;
using TorneLor.utility;

namespace GalviNia.encode.format
{
	/// <summary>
	/// Dates as "yyMMddHHmmss" text (also read as "yyyyMMddHHmmss"; all zeros or all nines mean no
	/// date). In binary, by device type: DATETIME six bytes yy MM dd HH mm ss (year from 2000), DATE
	/// three bytes yy MM dd, TIME three bytes HH mm ss (read on 01/01/1970, as DateUtility.toTime),
	/// TIMESERIAL and the other sized types the seconds since 01/01/1970, a type without a size the
	/// text ending with '\0'. Zero or invalid dates read as null.
	/// </summary>
	public class DateFormat : BaseFormat<DateTime?>
	{
		private static readonly DateTime SERIAL_ORIGIN = new DateTime(1970, 1, 1);

		private const int BASE_YEAR = 2000;

		public override DateTime? decodeText(string text)
		{
			if (text == null)
			{
				return null;
			}
			text = text.Trim();
			string digits = text.Replace("-", "");
			if (digits.Length == 0 || digits.Trim('0').Length == 0 || digits.Trim('9').Length == 0)
			{
				return null;
			}
			if (text.Length == 14)
			{
				return DateTime.ParseExact(text, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
			}
			return DateUtility.parseReverseShortDateTime(text);
		}

		public override string encodeValue(DateTime? value)
		{
			return DateUtility.formatReverseShortDateTime(value);
		}

		public override DateTime? decodeBytes(byte[] bytes, Property property)
		{
			if (bytes == null)
			{
				return null;
			}
			int deviceType = property.DeviceType;
			switch (deviceType)
			{
				case IDeviceType.DATETIME_TYPE:
					return toDate(bytes[0], bytes[1], bytes[2], bytes[3], bytes[4], bytes[5]);
				case IDeviceType.DATE_TYPE:
					return toDate(bytes[0], bytes[1], bytes[2], 0, 0, 0);
				case IDeviceType.TIME_TYPE:
					if (bytes[0] > 23 || bytes[1] > 59 || bytes[2] > 59)
					{
						return null;
					}
					return DateUtility.toTime(bytes[0], bytes[1], bytes[2]);
			}
			if (IDeviceType.getSizeOf(deviceType) == 0)
			{
				return decodeText(LongFormat.toText(bytes));
			}
			long seconds = LongFormat.toNumber(bytes, deviceType);
			if (seconds == 0 || (!LongFormat.isSigned(deviceType) && seconds == (1L << (8 * IDeviceType.getSizeOf(deviceType))) - 1))
			{
				return null;
			}
			return SERIAL_ORIGIN.AddSeconds(seconds);
		}

		public override byte[] encodeBytes(DateTime? value, Property property)
		{
			if (value == null)
			{
				return null;
			}
			DateTime date = value.Value;
			int deviceType = property.DeviceType;
			switch (deviceType)
			{
				case IDeviceType.DATETIME_TYPE:
					if (!isInByteYear(date))
					{
						return null;
					}
					return new byte[] { (byte) (date.Year - BASE_YEAR), (byte) date.Month, (byte) date.Day, (byte) date.Hour, (byte) date.Minute, (byte) date.Second };
				case IDeviceType.DATE_TYPE:
					if (!isInByteYear(date))
					{
						return null;
					}
					return new byte[] { (byte) (date.Year - BASE_YEAR), (byte) date.Month, (byte) date.Day };
				case IDeviceType.TIME_TYPE:
					return new byte[] { (byte) date.Hour, (byte) date.Minute, (byte) date.Second };
			}
			if (IDeviceType.getSizeOf(deviceType) == 0)
			{
				return LongFormat.toBytes(encodeValue(value));
			}
			return LongFormat.toBytes((long) (date - SERIAL_ORIGIN).TotalSeconds, deviceType);
		}

		internal static bool isInByteYear(DateTime date)
		{
			return date.Year >= BASE_YEAR && date.Year <= BASE_YEAR + 0xFF;
		}

		internal static DateTime? toDate(int year, int month, int day, int hour, int minute, int second)
		{
			if (month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(BASE_YEAR + year, month) || hour > 23 || minute > 59 || second > 59)
			{
				return null;
			}
			return new DateTime(BASE_YEAR + year, month, day, hour, minute, second);
		}
	}
}
