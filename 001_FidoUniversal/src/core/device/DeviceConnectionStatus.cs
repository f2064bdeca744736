namespace FidoUniversal.core.device
{
    /// <summary>
    /// ConnectionStatus codes of the DeviceConnectionEventArgs that ServerConnectionCruncher raises
    /// while a device opens and closes its server session.
    /// </summary>
    public sealed class DeviceConnectionStatus
    {
        public const int SERVER_CONNECTION_ON = 9;

        public const int SERVER_CONNECTION_OFF = 10;
    }
}
