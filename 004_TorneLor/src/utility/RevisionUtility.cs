namespace TorneLor.utility
{
	/// <summary>
	/// Turns a dotted revision text ("4.0.1") into its number, one decimal digit a part, as firmware
	/// revisions are numbered (8.3.1 is 831).
	/// </summary>
	public static class RevisionUtility
	{
		/// <summary>
		/// Reads the parts up to lastPart (0 is the first); missing or unreadable parts count 0.
		/// </summary>
		public static int getRevisionFromText(string text, int lastPart)
		{
			string[] parts = text == null ? new string[0] : text.Split('.');
			int revision = 0;
			for (int i = 0; i <= lastPart; i++)
			{
				int part = 0;
				if (i < parts.Length)
				{
					int.TryParse(parts[i].Trim(), out part);
				}
				revision = revision * 10 + part;
			}
			return revision;
		}
	}
}
