/*
 * Forwards firmware-update callbacks from the device layer to one delegate, as a status value plus
 * an args object filled only with that event's data. The Status_ constants re-export
 * IFIdoFirmwareUpdateStatus values for callers of this class. CurrentDelegate is called without a
 * null check, so it must be assigned before an update starts.
 */
using GalviNia.device;
using FidoUniversal.domain.id;

namespace FidoUniversal.core.device
{
    public class FirmwareUpdateDeviceListener : EmptyDeviceListener
    {
        public const int Status_Ready = IFIdoFirmwareUpdateStatus.DEVICE_TO_UPDATE;
        public const int Status_Preparing = IFIdoFirmwareUpdateStatus.UPDATE_ON_PROGRESS;
        public const int Status_Rebooting = IFIdoFirmwareUpdateStatus.REBOOT_ON_PROGRESS;
        public const int Status_Success = IFIdoFirmwareUpdateStatus.UPDATE_SUCCESS;
        public const int Status_Failure = IFIdoFirmwareUpdateStatus.UPDATE_FAILURE;
        public const int Status_Aborted = IFIdoFirmwareUpdateStatus.UPDATE_STOPPED;

        /// <summary>
        /// Progress events fill the counters; completion fills Success and Stopped.
        /// </summary>
        public class FirmwareUpdateArgs
        {
            public bool Success { get; set; }
            public bool Stopped { get; set; }
            public int RemainingSeconds { get; set; }
            public int Complete { get; set; }
            public int Total { get; set; }
        }

        public enum FirmwareUpdateStatus
        {
            ON_START = 0,
            ON_PROGRESS = 1,
            ON_COMPLETE = 2
        }

        public delegate void FirmwareUpdateProgressDelegate(FirmwareUpdateStatus status, FirmwareUpdateArgs args);

        public FirmwareUpdateProgressDelegate CurrentDelegate { get; set; }

        public override void onDeviceFirmwareUpdateStart()
        {
            FirmwareUpdateArgs args = new FirmwareUpdateArgs();
            CurrentDelegate(FirmwareUpdateStatus.ON_START, args);
        }

        /// <summary>
        /// The callback's argument order (completed, total, remaining) is mapped to Complete, Total
        /// and RemainingSeconds by name, not by position.
        /// </summary>
        public override void onDeviceFirmwareUpdateProgress(int completed, int total, int remaining)
        {
            FirmwareUpdateArgs args = new FirmwareUpdateArgs() { RemainingSeconds = remaining, Complete = completed, Total = total };
            CurrentDelegate(FirmwareUpdateStatus.ON_PROGRESS, args);
        }

        /// <summary>
        /// Stopped separates an aborted update from a plain failure when Success is false.
        /// </summary>
        public override void onDeviceFirmwareUpdateComplete(bool success, bool stopped)
        {
            FirmwareUpdateArgs args = new FirmwareUpdateArgs() { Success = success, Stopped = stopped };
            CurrentDelegate(FirmwareUpdateStatus.ON_COMPLETE, args);
        }
    }
}
