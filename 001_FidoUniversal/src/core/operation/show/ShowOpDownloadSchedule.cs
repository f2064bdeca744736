/*
 * Opens the schedule download view and starts the download. When the current action has schedules
 * selected, it reports progress at element 0 of their count with the action's measure download
 * status, then starts DeviceScheduleDownload asynchronously. With none selected it reports status
 * 2, logs an error and starts nothing.
 */
using FidoUniversal.core.operation.async;
using FidoUniversal.domain.js;
using FidoUniversal.ui;

namespace FidoUniversal.core.operation.show
{
    public class ShowOpDownloadSchedule : ShowOperation
    {
        public ShowOpDownloadSchedule(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false) { }

        protected override bool doExecute()
        {
            var progress = new DownloadProgress();
            var result = context.currentAction.ListScheduleToDownload != null && context.currentAction.ListScheduleToDownload.Count > 0;
            if (!result)
            {
                progress.status = 2;
                Logger.error("NO SCHEDULE TO DOWNLOAD SELECTED");
            }
            else
            {
                progress.processingElement = 0;
                progress.totalElements = context.currentAction.ListScheduleToDownload.Count;
                progress.status = context.currentAction.MeasureDownloadStatus;
            }

            object data = new
            {
                download = progress
            };
            setData(data, "");
            // The asynchronous download is started only after the initial progress has been set.
            if (result)
                context.deviceManager.StartAsyncOperation<DeviceScheduleDownload>();
            return true;
        }

    }
}
