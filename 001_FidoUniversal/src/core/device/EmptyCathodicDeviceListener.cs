/*
 * Implements ICathodicDeviceListener on top of EmptyDeviceListener with empty virtual bodies. A
 * subclass therefore gets the general device callbacks and the cathodic ones in one base class.
 * Each method here only returns, so a caller sees no effect from any callback that the subclass
 * does not override.
 */
using GalviNia.device;
using GalviNia.message.bin;
using GalviNia.message.common;
using PCLStorage;

namespace FidoUniversal.core.device
{
    /// <summary>
    /// A cathodic device listener that ignores every callback, so subclasses override only the
    /// ones they need.
    /// </summary>
    public class EmptyCathodicDeviceListener : EmptyDeviceListener, ICathodicDeviceListener
    {
        public virtual void onDeviceModemConfiguration(bool success)
        {
        }

        public virtual void onDeviceCableConfiguration(bool success)
        {
        }

        public virtual void onDeviceMeasureReady(bool success)
        {
        }

        /// <summary>
        /// The monitor and the configuration arrive in one call. An override that needs both gets
        /// them without waiting for a second callback.
        /// </summary>
        public virtual void onDeviceMonitor(BinDeviceSmartMonitor binDeviceSmartMonitor, BinDeviceConfiguration binDeviceConfiguration)
        {
        }

        public virtual void onDeviceServerConnected(bool success)
        {
        }

        public virtual void onDeviceConfigurationChange(bool device, bool sampler, bool success)
        {
        }

        public virtual void onDeviceServerDisconnected(bool success)
        {
        }

        public virtual void onDeviceServerReady(bool success)
        {
        }

        /// <summary>
        /// Scale and reference are nullable. An override must handle them being absent rather than
        /// assume a value.
        /// </summary>
        public virtual void onMeasureAccuracyScaleComplete(int? scale, float? reference, float[] values)
        {
        }

        public virtual void onDeviceLog(string text)
        {
        }

        public virtual void onDeviceExportProgress(long remainingTime, int remainingRows, int totalRows)
        {
        }

        public virtual void onDeviceExportFile(int index, int size)
        {
        }

        /// <summary>
        /// The default does nothing with the file, so anything it points to stays where it is
        /// unless an override handles it.
        /// </summary>
        public virtual void onDeviceExportComplete(long time, IFile source, bool success)
        {
        }

        public virtual void onDeviceStartDownloadTrack(BinTrackMeasure measure)
        {
        }

        public virtual void onDeviceStopDownloadTrack(BinTrackMeasure measure, bool success)
        {
        }

        public virtual void onDeviceDownloadTrackComplete(int size, bool success)
        {
        }

        public virtual void onDeviceDownloadTrackExceedDamagedPages()
        {
        }

        public virtual void onDeviceDownloadTrackProgress(long remainingSeconds, long complete, long total)
        {
        }

        /// <summary>
        /// Args is a params array, so callers may pass any number of extra values. An override must
        /// not assume how many there are.
        /// </summary>
        public virtual void onDeviceExportFlag(int flags, params object[] args)
        {
        }

        /// <summary>
        /// Both the current and the last configuration come in the same call, so an override can
        /// compare them directly.
        /// </summary>
        public virtual void onLastGarritixSmsConfigurationNotify(BinGarritixSmsConfiguration currentConfiguration, BinGarritixSmsConfiguration lastSmsConfiguration)
        {
        }

        public virtual void onOnOffConfigurationResponse(DeviceConfiguration configuration)
        {
        }
    }
}
