namespace FidoUniversal.core.device
{
    /// <summary>
    /// Names the request mask of the periodic sync with a bridged device, which the device manager
    /// turns off and on around work that must not overlap it.
    /// </summary>
    public sealed class SyncDeviceListener
    {
        public const int SYNC_MASK = IDeviceCommunicationMask.REQUEST_SYNC;
    }
}
