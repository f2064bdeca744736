namespace com.renneto.fido.domain.id
{
	public class IFidoCommMode
	{
		// constant for undefined communication mode
		public const int NONE = - 1;
		// miwi communication mode
		public const int MIWI = 0;
		// bluetooth communication mode
		public const int BLUETOOTH = 1;
		/// <summary>
		/// Returns text based on communication mode </summary>
		/// <param name="mode"> communication mode
		/// @since </param>
		public static string getText (int mode)
		{
			string text = "UNKNOWN";
			switch (mode) {
			case MIWI:
				text = "MIWI";
				break;
			case BLUETOOTH:
				text = "BLUETOOTH";
				break;
			}
			return text;
		}
	}
}
