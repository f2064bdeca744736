using FidoUniversal.domain.id;

namespace FidoUniversal.service
{
    /// <summary>
    /// Action states set by the services that hand an action over for sending.
    /// </summary>
    public sealed class ActionState
    {
        /// <summary>
        /// The action is with the device, which sends it to the server, so the app's own
        /// synchronization does not send it again.
        /// </summary>
        public const int READY_TO_SEND = IFidoActionState.SENT;
    }
}
