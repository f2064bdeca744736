/*
 * String collector for the char and string searches: each value becomes the char with that code,
 * e.g. 0x41 becomes 'A', and clear restarts with the given text.
 */
using TorneLor.utility;

namespace GalviNia.io
{
	internal class StringContainer : DataContainer<string>
	{
		private AStringBuilder buffer;

		public override int Length
		{
			get
			{
				return buffer.Length;
			}
		}

		public override string Result
		{
			get
			{
				return buffer.ToString();
			}
		}
		
		public StringContainer()
		{
			buffer = new AStringBuilder();
		}

		public override void clear(string data)
		{
			buffer = new AStringBuilder(data);
		}

		public override void appendData(int value)
		{
			buffer.Append(char.ConvertFromUtf32(value));
		}

		public override string ToString()
		{
			return buffer.ToString();
		}
	}
}
