using FidoUniversal.domain.id;

namespace FidoUniversal.service
{
    /// <summary>
    /// Overall state of a server session made through a device, as sent in
    /// ServerConnectionStatus.connectionState.
    /// </summary>
    public sealed class ServerConnectionState
    {
        public const int Start = IServerConnectionStatus.CONNECTION_ON_PROGRESS;

        public const int Synchronize = IServerConnectionStatus.CONNECTION_SUCCESS;

        public const int Failed = IServerConnectionStatus.CONNECTION_ERROR;
    }
}
