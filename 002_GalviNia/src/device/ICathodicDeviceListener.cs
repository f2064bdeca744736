/*
 * Widens the device listener with callbacks for cathodic devices: success flags for modem, cable,
 * measure and server steps, configuration changes, monitor snapshots, logs, export progress and
 * results, track downloads and specific configuration replies.
 */
namespace GalviNia.device
{
	using GalviNia.message.bin;
	using GalviNia.message.common;
	using PCLStorage;

	public interface ICathodicDeviceListener : IDeviceListener
	{
		void onDeviceModemConfiguration(bool success);

		void onDeviceCableConfiguration(bool success);

		void onDeviceMeasureReady(bool success);

		void onDeviceMonitor(BinDeviceSmartMonitor binDeviceSmartMonitor, BinDeviceConfiguration binDeviceConfiguration);

		void onDeviceServerConnected(bool success);

		/// <summary>
		/// The two leading flags say whether the device configuration, the sampler configuration or
		/// both changed, and the last reports the outcome.
		/// </summary>
		void onDeviceConfigurationChange(bool device, bool sampler, bool success);

		void onDeviceServerDisconnected(bool success);

		void onDeviceServerReady(bool success);

		void onMeasureAccuracyScaleComplete(int? scale, float? reference, float[] values);

		void onDeviceLog(string text);

		/// <summary>
		/// Export progress reports estimated remaining time alongside remaining and total row
		/// counts.
		/// </summary>
		void onDeviceExportProgress(long remainingTime, int remainingRows, int totalRows);

		void onDeviceExportFile(int index, int size);

		void onDeviceExportComplete(long time, IFile source, bool success);

		void onDeviceStartDownloadTrack(BinTrackMeasure measure);

		void onDeviceStopDownloadTrack(BinTrackMeasure measure, bool success);

		void onDeviceDownloadTrackComplete(int size, bool success);

		void onDeviceDownloadTrackExceedDamagedPages();

		/// <summary>
		/// Download progress gives remaining seconds and completed and total amounts as longs.
		/// </summary>
		void onDeviceDownloadTrackProgress(long remainingSeconds, long complete, long total);

		/// <summary>
		/// Extra values for a flag arrive untyped through params.
		/// </summary>
		void onDeviceExportFlag(int flags, params object[] args);

		void onLastGarritixSmsConfigurationNotify(BinGarritixSmsConfiguration currentConfiguration,
		                                         BinGarritixSmsConfiguration lastSmsConfiguration);

		void onOnOffConfigurationResponse(DeviceConfiguration configuration);
	}
}
