/*
 * Holds the string keys under which configuration values are stored and looked up. The keys are
 * grouped by dotted prefix: Application, Modem, Device, FileTransfer, Measure, Export and Sync.
 * The class has only constants and no behaviour. A caller passes one of these keys to a
 * configuration store, so the key text, not the constant name, decides which stored value is
 * addressed. Changing a key's text points every user of that constant at a different entry.
 */
using System;


namespace FidoUniversal.domain.id
{
    public class IAppConfiguration
    {
        public const String APPLICATION_EDIT_POINT = "Application.EditPoint";

        public const String APPLICATION_PBT_ENABLED_CONFIGURATIONS = "Application.PbtEnabledConfigurations";

        public const String APPLICATION_MULTIPLIER_SAMPLERS = "Application.MultiplierSamplers";

        public const String APPLICATION_ASSISTANT_HOSTNAME = "Application.AssistantHostname";

        public const String APPLICATION_ASSISTANT_PORT = "Application.AssistantPort";

        public const String APPLICATION_CLIENT_DORSATRA = "Application.ClientDorsaTra";

        public const String APPLICATION_USE_SHORT_MEASURES = "Application.UseShortMeasures";

        public const String APPLICATION_ENABLE_AC = "Application.EnableAc";

        public const String APPLICATION_FREE_POINT_SEARCH = "Application.FreePointSearch";

        public const String APPLICATION_FIRMWARE_DOWNGRADE = "Application.FirmwareDowngrade";

        public const String APPLICATION_G3D_RESTART_FIRMWARE_VERSIONS = "Application.G3dRestartFirmwareVersions";

        public const String APPLICATION_MAX_CME_ERRORS = "Application.MaxCmeErrors";

        public const String APPLICATION_SLOW_BLE_WRITE_MODE = "Application.SlowBleWriteMode";

        public const String APPLICATION_LOCAL_MODE = "Application.LocalMode";

        public const String APPLICATION_MEASURE_SHARE = "Application.MeasureShare";

        /// <summary>
        /// The key text ends in ContextType, not ContextMode, and lookups match on the text.
        /// </summary>
        public const String APPLICATION_CONTEXT_MODE = "Application.ContextType";

        public const String APPLICATION_CUSTOMIZATION_DRANOVIO = "Application.Customization.Dranovio";


        /// <summary>
        /// The modem server and the proxy each keep their hostname and port under separate keys, so
        /// one can change without the other.
        /// </summary>
        public const String MODEM_SERVER_HOSTNAME = "Modem.ServerHostname";

        public const String MODEM_SERVER_PORT = "Modem.ServerPort";

        public const String MODEM_PROXY_HOSTNAME = "Modem.ProxyHostname";

        public const String MODEM_PROXY_PORT = "Modem.ProxyPort";


        public const String DEVICE_ACTIVATE_IOFF24 = "Device.ActivateIOff24";

        public const String DEVICE_CUSTOM_IOFF = "Device.CustomIoff";

        public const String DEVICE_INVERTED_COUPON_ON_CURRENT = "Device.InvertedCouponOnCurrent";


        /// <summary>
        /// Block size and packet size are distinct keys and are read independently.
        /// </summary>
        public const String FILETRANSFER_BLOCK_SIZE = "FileTransfer.BlockSize";

        public const String FILETRANSFER_PACKET_SIZE = "FileTransfer.PacketSize";


        /// <summary>
        /// Common and intensive schedules each have a matching trio of keys: delay, length and
        /// midnight. A new setting for one schedule kind usually needs its twin for the other.
        /// </summary>
        public const String MEASURE_SCHEDULE_COMMON_DEFAULT_DELAY = "Measure.ScheduleCommonDefaultDelay";

        public const String MEASURE_SCHEDULE_COMMON_DEFAULT_LENGTH = "Measure.ScheduleCommonDefaultLength";

        public const String MEASURE_SCHEDULE_COMMON_DEFAULT_MIDNIGHT = "Measure.ScheduleCommonDefaultMidnight";

        public const String MEASURE_SCHEDULE_INTENSIVE_DEFAULT_DELAY = "Measure.ScheduleIntensiveDefaultDelay";

        public const String MEASURE_SCHEDULE_INTENSIVE_DEFAULT_LENGTH = "Measure.ScheduleIntensiveDefaultLength";

        public const String MEASURE_SCHEDULE_INTENSIVE_DEFAULT_MIDNIGHT = "Measure.ScheduleIntensiveDefaultMidnight";


        /// <summary>
        /// Each export format has its own key, so the text and CISAC exports can be switched
        /// separately.
        /// </summary>
        public const String EXPORT_TXT = "Export.Txt";

        public const String EXPORT_CISAC = "Export.Cisac";


        /// <summary>
        /// The Wi-Fi-only rule is kept per target, so cloud sync and server sync can differ.
        /// </summary>
        public const String SYNC_CLOUD_WIFIONLY = "Sync.Cloud.WiFiOnly";

        public const String SYNC_SERVER_WIFIONLY = "Sync.Server.WiFiOnly";
    }
}
