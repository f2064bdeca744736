using GalviNia.message;

namespace GalviNia.io
{
	/// <summary>
	/// Message types that tell a mediator what a header carries: a request from a device, a
	/// request from a service, or a part of a stream. Requests and streams use the IMessageType
	/// bits; a service request uses the next free bit.
	/// </summary>
	public enum ActionType
	{
		REQUEST = IMessageType.MESSAGE_SENDING,
		STREAM = IMessageType.MESSAGE_STREAMING,
		SERVICE_REQUEST = 1 << 7
	}
}
