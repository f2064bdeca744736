/*
 * Integer constants only: message IDs 0 to 4, with 0 for unknown, and five TIME values from 100 to
 * 5000 whose unit the code does not state.
 */
namespace com.renneto.fido.domain.id
{
    public class IStackLabelMessageID
	{
		// Messaggi di default
		public const int MESSAGE_UNKNOWN = 0;
		public const int MESSAGE_BATTERY = 1;
		public const int MESSAGE_SHUNT = 2;
		public const int MESSAGE_RESTARTS = 3;
		public const int MESSAGE_CREG_02 = 4;
		public const int TIME_LONGEST = 5000;
		public const int TIME_LONG = 3000;
		public const int TIME_MEDIUM = 2000;
		public const int TIME_SHORT = 100;
		public const int TIME_SHORTEST = 500;
	}
}
