namespace GalviNia.encode
{
	/// <summary>
	/// Helpers on the text of encoded messages.
	/// </summary>
	public static class EncoderUtility
	{
		private const char STX = (char) 0x02;
		private const char ETX = (char) 0x03;

		/// <summary>
		/// Removes the transmission frame characters STX and ETX, wherever they are, so only the
		/// message text is left; the text itself never holds them, since the formats escape every
		/// control character.
		/// </summary>
		public static string removeTx(string text)
		{
			if (text == null || (text.IndexOf(STX) < 0 && text.IndexOf(ETX) < 0))
			{
				return text;
			}
			return text.Replace(STX.ToString(), "").Replace(ETX.ToString(), "");
		}
	}
}
