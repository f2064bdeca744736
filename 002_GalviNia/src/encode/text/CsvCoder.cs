/*
 * A text coder over strings whose decode and encode both return null.
 */
using TorneLor.utility;
using GalviNia.logger;

namespace GalviNia.encode.text
{
	public class CsvCoder : BaseCoder<string>
	{

		public override string decode(Logger logger, params string[] texts)
		{
			return null;
		}

		public override string encode(Logger logger, string element)
		{
			return null;
		}

		protected internal override string encodeToText(params string[] values)
		{
			AStringBuilder sb = new AStringBuilder();
			if (values != null && values.Length != 0)
			{
				foreach (string next in values)
				{
					sb.Append(next);
					// The separator follows every value, including the last: ("a", "b") gives
					// "a;b;".
					sb.Append(";");
				}
			}
			return sb.ToString();
		}
	}

}
