/*
 * Integer codes for the state of the link to a device over BLE, TCP or a BLE bridge. Codes 9 and
 * 10 are not assigned; the bridge states start at 11.
 */
namespace FidoUniversal.domain.id
{
    public class IConnectionStatus
    {
        public const int UNKNOWN = 0;

        public const int BLE_UNAVAILABLE = 1;

        public const int BLE_UNAUTHORIZED = 2;

        public const int BLE_OFF = 3;

        public const int DEVICE_DISCONNECTED = 4;

        public const int BLE_DEVICE_CONNECTED = 5;

        public const int TCP_DEVICE_CONNECTED = 6;

        public const int BLE_SCANNING = 7;

        public const int BLE_CONNECTING = 8;

        public const int BLE_BRIDGE_DEVICE_DISCONNECTED = 11;

        public const int BLE_BRIDGE_DEVICE_CONNECTED = 12;
    }
}
