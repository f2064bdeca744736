/*
 * Holds integer codes for the mode of an operation message. MessageListener compares a message's
 * operationMode with OPERATION_MODE_CALLBACK to decide whether to send a callback.
 */
namespace FidoUniversal.core.operation
{
	public class OperationModeID
	{
		public const int OPERATION_MODE_NONE = 0;
		public const int OPERATION_MODE_NEXT = 1;
		public const int OPERATION_MODE_PREV = 2;
		public const int OPERATION_MODE_CALLBACK = 3;
		public const int OPERATION_MODE_EXIT = 4;
		public const int OPERATION_MODE_START = 5;
		public const int OPERATION_MODE_OPEN = 6;
		public const int OPERATION_MODE_ADD_LISTENER = 11;
		public const int OPERATION_MODE_REMOVE_LISTENER = 12;
		
		
	}
}
