/*
 * Base for text coders that convert between TO and strings; all subclasses share one DateFormat.
 */
using TorneLor.utility;
using GalviNia.encode.format;
using GalviNia.logger;

namespace GalviNia.encode.text
{
	public abstract class BaseCoder<TO>
	{

		protected internal readonly DateFormat format = new DateFormat();

		public abstract TO decode(Logger logger, params string[] texts);

		public abstract string encode(Logger logger, TO element);

		protected internal virtual string encodeToText(params string[] values)
		{
			AStringBuilder sb = new AStringBuilder();
			if (values != null && values.Length != 0)
			{
				for (int i = 0; i < values.Length; i++)
				{
					// A null entry becomes an empty field, and separators go only between values:
					// ("a", null, "c") gives "a;;c".
					if (values[i] != null)
					{
						sb.Append(values[i]);
					}
					if (i < values.Length - 1)
					{
						sb.Append(";");
					}
				}
			}
			return sb.ToString();
		}
	}
}
