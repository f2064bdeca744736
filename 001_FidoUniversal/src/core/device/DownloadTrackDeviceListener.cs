/*
 * Turns the device's download-track callbacks into calls to one delegate, passing a status value
 * and an args object. Each override fills only the args fields that belong to its event, and the
 * rest keep their defaults. CurrentDelegate is called without a null check, so it must be set
 * before any callback arrives, or a NullReferenceException is thrown.
 */
using GalviNia.device;
using GalviNia.message.bin;

namespace FidoUniversal.core.device
{
    public class DownloadTrackDeviceListener : EmptyCathodicDeviceListener
    {
        /// <summary>
        /// Filled in part per event: Track for start and stop, counters for progress, Success for
        /// stop and complete.
        /// </summary>
        public class DownloadTrackArgs
        {
            public BinTrackMeasure Track { get; set; }
            public bool Success { get; set; }
            public long RemainingSeconds { get; set; }
            public long Complete { get; set; }
            public long Total { get; set; }
        }

        /// <summary>
        /// Explicit values 0 to 4 tell which callback produced the args.
        /// </summary>
        public enum DownloadTrackStatus
        {
            ON_START = 0,
            ON_STOP = 1,
            ON_PROGRESS = 2,
            ON_COMPLETE = 3,
            ON_DAMAGE = 4
        }

        public delegate void DownloadTrackProgressDelegate(DownloadTrackStatus status, DownloadTrackArgs args);

        public DownloadTrackProgressDelegate CurrentDelegate { get; set; }

        public override void onDeviceStartDownloadTrack(BinTrackMeasure measure)
        {
            DownloadTrackArgs args = new DownloadTrackArgs() { Track = measure };
            CurrentDelegate(DownloadTrackStatus.ON_START, args);
        }

        public override void onDeviceStopDownloadTrack(BinTrackMeasure measure, bool success)
        {
            DownloadTrackArgs args = new DownloadTrackArgs() { Track = measure, Success = success };
            CurrentDelegate(DownloadTrackStatus.ON_STOP, args);
        }

        /// <summary>
        /// Passes on the remaining time and the complete and total counters as given.
        /// </summary>
        public override void onDeviceDownloadTrackProgress(long remainingSeconds, long complete, long total)
        {
            DownloadTrackArgs args = new DownloadTrackArgs() { RemainingSeconds = remainingSeconds, Complete = complete, Total = total };
            CurrentDelegate(DownloadTrackStatus.ON_PROGRESS, args);
        }

        /// <summary>
        /// Only the success flag reaches the delegate; the size argument is not forwarded.
        /// </summary>
        public override void onDeviceDownloadTrackComplete(int size, bool success)
        {
            DownloadTrackArgs args = new DownloadTrackArgs() { Success = success };
            CurrentDelegate(DownloadTrackStatus.ON_COMPLETE, args);
        }

        /// <summary>
        /// Sent with an empty args object; the ON_DAMAGE status alone carries the meaning.
        /// </summary>
        public override void onDeviceDownloadTrackExceedDamagedPages()
        {
            DownloadTrackArgs args = new DownloadTrackArgs();
            CurrentDelegate(DownloadTrackStatus.ON_DAMAGE, args);
        }
    }
}
