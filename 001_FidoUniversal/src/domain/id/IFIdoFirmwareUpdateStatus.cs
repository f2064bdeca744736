/*
 * Integer codes 0 to 6 for a device's firmware update status, covering up to date, pending, in
 * progress, rebooting, success, failure and stopped.
 */
namespace FidoUniversal.domain.id
{
    public sealed class IFIdoFirmwareUpdateStatus
    {
        public const int DEVICE_UPDATED = 0;

        public const int DEVICE_TO_UPDATE = 1;

        public const int UPDATE_ON_PROGRESS = 2;

        public const int REBOOT_ON_PROGRESS = 3;

        public const int UPDATE_SUCCESS = 4;

        public const int UPDATE_FAILURE = 5;

        public const int UPDATE_STOPPED = 6;
    }
}
