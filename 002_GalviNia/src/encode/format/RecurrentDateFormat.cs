using System;
using System.Globalization;
using GalviNia.message;

namespace GalviNia.encode.format
{
	/// <summary>
	/// Recurrences as the text "date,interval,recurrence" (date as DateFormat writes it,
	/// recurrence as RecurrentDate.getRecurrenceText; an empty part is null). In binary the
	/// RECURRENTTIME device type takes six bytes: the date as yy MM dd, the recurrence, and the
	/// interval as a little-endian 16-bit value; all zeros read as an empty recurrence. Other
	/// device types carry the text ending with '\0'.
	/// </summary>
	public class RecurrentDateFormat : BaseFormat<RecurrentDate>
	{
		private const char SEPARATOR = ',';

		private readonly DateFormat dateFormat = new DateFormat();

		public override RecurrentDate decodeText(string text)
		{
			if (text == null || text.Trim().Length == 0)
			{
				return null;
			}
			string[] parts = text.Split(SEPARATOR);
			RecurrentDate recurrent = new RecurrentDate();
			recurrent.Date = dateFormat.decodeText(parts[0]);
			if (parts.Length > 1 && parts[1].Trim().Length > 0)
			{
				recurrent.Interval = int.Parse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
			}
			if (parts.Length > 2 && parts[2].Trim().Length > 0)
			{
				recurrent.Recurrence = RecurrentDate.parseRecurrenceText(parts[2].Trim());
			}
			return recurrent;
		}

		public override string encodeValue(RecurrentDate value)
		{
			if (value == null)
			{
				return null;
			}
			return dateFormat.encodeValue(value.Date) + SEPARATOR
				+ (value.Interval == null ? "" : value.Interval.Value.ToString(CultureInfo.InvariantCulture)) + SEPARATOR
				+ (value.Recurrence == null ? "" : RecurrentDate.getRecurrenceText(value.Recurrence));
		}

		public override RecurrentDate decodeBytes(byte[] bytes, Property property)
		{
			if (bytes == null)
			{
				return null;
			}
			if (property.DeviceType != IDeviceType.RECURRENTTIME_TYPE)
			{
				return decodeText(LongFormat.toText(bytes));
			}
			RecurrentDate recurrent = new RecurrentDate();
			if (Array.TrueForAll(bytes, b => b == 0))
			{
				return recurrent;
			}
			recurrent.Date = DateFormat.toDate(bytes[0], bytes[1], bytes[2], 0, 0, 0);
			recurrent.Recurrence = bytes[3];
			recurrent.Interval = bytes[4] | (bytes[5] << 8);
			return recurrent;
		}

		public override byte[] encodeBytes(RecurrentDate value, Property property)
		{
			if (value == null)
			{
				return null;
			}
			if (property.DeviceType != IDeviceType.RECURRENTTIME_TYPE)
			{
				return LongFormat.toBytes(encodeValue(value));
			}
			byte[] bytes = new byte[IDeviceType.getSizeOf(IDeviceType.RECURRENTTIME_TYPE)];
			if (value.Date != null && DateFormat.isInByteYear(value.Date.Value))
			{
				DateTime date = value.Date.Value;
				bytes[0] = (byte) (date.Year - 2000);
				bytes[1] = (byte) date.Month;
				bytes[2] = (byte) date.Day;
			}
			bytes[3] = (byte) (value.Recurrence ?? RecurrentDate.RECURRENCE_NONE);
			int interval = value.Interval ?? 0;
			bytes[4] = (byte) interval;
			bytes[5] = (byte) (interval >> 8);
			return bytes;
		}
	}
}
