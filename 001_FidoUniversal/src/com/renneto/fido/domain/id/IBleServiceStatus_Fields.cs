namespace com.renneto.fido.domain.id
{
    /// <summary>
    /// These codes are plain int constants. Keep them distinct, because receivers can only tell the
    /// events apart by value.
    /// </summary>
    public static class IBleServiceStatus_Fields
    {
        /// <summary>
        /// communication with the physical device has been changed, like connect,reconnect, disconnect the device.
        /// </summary>
        public const int COMMUNICATION_CHANGED = 1;
        /// <summary>
        /// an exception happned in the BleService.
        /// </summary>
        public const int SERVICE_EXCEPTION = 2;
    }
}
