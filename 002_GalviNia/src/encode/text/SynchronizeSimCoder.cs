/*
 * Maps a status report to a single text field holding its report date, converted by the format
 * field. Decode uses only the first field and logs and returns null when that field is missing or
 * fails to parse. Encode returns just the formatted date.
 */
using GalviNia.message.status;
namespace GalviNia.encode.text{
	public class SynchronizeSimCoder : BaseCoder<StatusReport>
	{
		
		public override StatusReport decode(logger.Logger logger, params string[] texts)
		{
			if (texts == null || texts.Length == 0)
			{
				logger.error("INVALID TEXT DECODING SYNCHRONIZE SMS");
				return null;
			}
			System.Nullable<System.DateTime> parseDateTime;
			try
			{
				parseDateTime = format.decodeText(texts[0]);
			}
			catch (System.Exception ex)
			{
				logger.exception(ex);
				logger.error("INVALID DATETIME {0} DECODING SYNCHRONIZE SMS", texts[0]);
				return null;
			}
			return new StatusReport
			{
				ReportDate = parseDateTime.Value
			};
		}

		public override string encode(logger.Logger logger, StatusReport element)
		{
			if (element == null)
			{
				logger.error("ENCODING NULL REPORT. SKIPPING");
				return null;
			}
			return format.encodeValue(element.ReportDate);
		}
	}
}
