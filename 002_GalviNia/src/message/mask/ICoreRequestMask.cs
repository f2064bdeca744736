using TorneLor.utility;

namespace GalviNia.message.mask
{
    /// <summary>
    /// Request flags that can be combined into one request word.
    /// </summary>
    public sealed class ICoreRequestMask
    {
        /// <summary>
        /// Zero has no bits set and means nothing is requested.
        /// </summary>
        public const int REQUEST_NONE = 0;
        public static readonly int REQUEST_FIRMWARE = BitMask.getIntBit(1);
        public static readonly int REQUEST_CALENDAR = BitMask.getIntBit(2);
        public static readonly int REQUEST_TRACK_MEASURE = BitMask.getIntBit(3);
        public static readonly int REQUEST_CONFIGURATION = BitMask.getIntBit(4);
        public static readonly int REQUEST_INBOX = BitMask.getIntBit(5);
        public static readonly int REQUEST_SMART_MONITOR = BitMask.getIntBit(6);
        public static readonly int REQUEST_USER_INSTALLATION = BitMask.getIntBit(7);
        public static readonly int REQUEST_DEVICE_LINK = BitMask.getIntBit(8);
        /// <summary>
        /// This flag sits at position 16, away from the block at 1 to 8, and REQUEST_ALL_REQUEST
        /// does not include it.
        /// </summary>
        public static readonly int REQUEST_INBOX_CLEAR_DEVICE_CONFIGURATION = BitMask.getIntBit(16);

        /// <summary>
        /// A normal full request leaves the configuration in the inbox. Only a mask that names
        /// REQUEST_INBOX_CLEAR_DEVICE_CONFIGURATION, such as REQUEST_FIDO, asks for it to be
        /// cleared. Listing REQUEST_CONFIGURATION twice does not change the OR result.
        /// </summary>
        public static readonly int REQUEST_ALL_REQUEST = REQUEST_FIRMWARE | REQUEST_CALENDAR | REQUEST_TRACK_MEASURE | REQUEST_CONFIGURATION | REQUEST_CONFIGURATION | REQUEST_INBOX | REQUEST_SMART_MONITOR | REQUEST_USER_INSTALLATION | REQUEST_DEVICE_LINK;

        // FIDO (FW Installation Down loadn after) needs:
        // inbox to download firmware,
        // SmartMonitor for FW installation & general device operations
        // USER_INSTALLATION to download FW installation configuration
        // inbox clear to remove device configuration to avoid possible wrong configurations
        public static readonly int REQUEST_FIDO = REQUEST_SMART_MONITOR | REQUEST_USER_INSTALLATION | REQUEST_INBOX | REQUEST_INBOX_CLEAR_DEVICE_CONFIGURATION;
    }
}
