/*
 * Downloads the measure tracks for each pending schedule in the current action as a stoppable
 * operation, reporting progress to "onScheduleDownloadProgress". doRun walks the action's schedule
 * list, skips schedules already downloaded, and stops at the first failure. downloadScheduleEvent
 * fetches track headers through the device, exports them with MeasureExport using options built
 * once per run, hands the resulting measures to the action and confirms the schedule on the
 * device. onDownloadProgress fills the shared progressData that both it and doRun send to
 * listeners, and the final status is also stored on the action.
 */
using TorneLor.utility;
using FidoUniversal.core.device;
using FidoUniversal.domain;
using FidoUniversal.domain.export;
using FidoUniversal.domain.js;
using FidoUniversal.core.operation.export;
using GalviNia.message.bin;
using System.Collections.Generic;
using GalviNia.message.id;
using FidoUniversal.utility;
using static FidoUniversal.domain.js.DownloadProgress;
using static FidoUniversal.core.device.DownloadTrackDeviceListener;
using System;

namespace FidoUniversal.core.operation.async
{
    public class DeviceScheduleDownload : StoppableAsyncOperation
    {
        /// <summary>
        /// Replaced at each doRun; onDownloadProgress writes into the current instance, so it must
        /// exist before any download starts.
        /// </summary>
        private DownloadProgress progressData;
        /// <summary>
        /// Built once per run from configuration and shared by every export in that run, including
        /// the extra exports from the cable workaround.
        /// </summary>
        private MeasureExportOptions exportOptions;

        public DeviceScheduleDownload(CoreContext context, DeviceCommunication device) 
            : base(context, device, "onScheduleDownloadProgress")
        { }

        protected internal override bool doRun()
        {
            var cancellationToken = cancellationSource.Token;

            progressData = new DownloadProgress();

            var result = true;

            // With a null or empty list nothing is downloaded and the run reports success.
            var schedulesToDownload = context.currentAction.ListScheduleToDownload;
            if (schedulesToDownload != null && schedulesToDownload.Count > 0)
            {
                progressData.processingElement = 0;
                progressData.totalElements = schedulesToDownload.Count;
                progressData.status = DownloadStatus_Processing;

                context.currentAction.MeasureDownloadStatus = DownloadStatus_Processing;

                exportOptions = new MeasureExportOptions
                {
                    ExportTxt = context.configuration.GetBooleanValue("Export.Txt", false),
                    ExportCisac = context.configuration.GetBooleanValue("Export.Cisac", false),
                    ExportDAx = true,
                    MeasureControlID = 0,
                    UseShortMeasures = context.configuration.GetBooleanValue("Application.UseShortMeasures", false),
                    FiveSamplers = IDeviceVersion.hasFiveChannels(device.GetCurrentDevice())

                };

                foreach (var curScheduleEvent in schedulesToDownload)
                {
                    if (!curScheduleEvent.ActionDownloaded)
                    {
                        // Passing false marks this as a real schedule, so it is confirmed on the
                        // device once its export succeeds.
                        result = downloadScheduleEvent(curScheduleEvent, false);
                        if (!result)
                        {
                            Logger.error("ERROR DOWNLOADING SCHEDULE EVENT {0}", curScheduleEvent.ScheduleIndex); break;
                        }
                        // Set only after success, so the check above skips this schedule on later
                        // passes while a failed one stays pending.
                        curScheduleEvent.ActionDownloaded = true;
                    }

                    // Counted for skipped schedules too; after a failure the loop breaks before
                    // counting it. Example: with three schedules and the second failing,
                    // processingElement ends at 1.
                    progressData.processingElement++;
                }
            }

            // Also reached when the list was empty, which gives Success.
            progressData.status = result ? DownloadStatus_Success : DownloadStatus_Failure;

            context.currentAction.MeasureDownloadStatus = progressData.status;

            notifyAsync(progressData);

            return result;
        }

        /// <summary>
        /// dummy is true only for the copy made by the cable workaround below: that copy is
        /// downloaded and exported like any schedule but is never confirmed and never recurses
        /// again.
        /// </summary>
        private bool downloadScheduleEvent(ScheduleEvent scheduleEvent, bool dummy)
        {
            var currentDownload = new DownloadTrackOptions
            {
                PageType = (int)scheduleEvent.PageType,
                BeginDateTime = scheduleEvent.FromDateTime,
                EndDateTime = scheduleEvent.ToDateTime
            };

            // Collects the downloaded headers in an OrderSet keyed by
            // BinTrackMeasureHeaderComparator; the export reads them from here.
            var trackMeasureHeaders = new OrderSet<BinHeader>(new BinTrackMeasureHeaderComparator() { });

            var result = device.downloadTrackMeasure(currentDownload, onDownloadProgress, trackMeasureHeaders);
            Logger.info(result, "DOWNLOAD TRACK {0}, {1} - {2}", currentDownload.PageType, currentDownload.BeginDateTime, currentDownload.EndDateTime);

            if (result)
            {
                // EXPORT MEASURE TO FILE
                var measureExport = new MeasureExport(context, scheduleEvent, null, exportOptions);
                measureExport.TrackMeasures = trackMeasureHeaders;
                result = measureExport.execute();

                Logger.info(result, "EXPORT SCHEDULE {0}", scheduleEvent.ScheduleIndex);

                if (result)
                {
                    List<FidoMeasure> measuresList = measureExport.ListResult;
                    context.currentAction.PushDownloadedMeasures(measuresList);

                    if (!dummy)
                    {
                        // The schedule counts as downloaded once its export succeeds; the return
                        // of confirmSchedule does not affect result.
                        device.confirmSchedule((int)scheduleEvent.PageType, (int)scheduleEvent.ScheduleIndex);
                    }
                }
            }

            // For cables matching the workaround check, a second pass downloads the same time
            // range as an integration measure on page 1 and sampler 1, and its outcome becomes
            // this schedule's result.
            if (result && !dummy && IFidoWorkaround.isG2OIntensiveCableWithMixedCommon(scheduleEvent.Cable))
            {
                var copiedSchedule = scheduleEvent.Clone();
                copiedSchedule.MeasureType = IMeasureType.INTEGRATION;
                copiedSchedule.PageType = IPageType.PAGE_1;
                copiedSchedule.SamplerMask = ISampler.SAMPLER_1;

                result = downloadScheduleEvent(copiedSchedule, true);
            }

            return result;
        }

        /// <summary>
        /// Maps device download callbacks onto progressData. ON_START resets the percentage and
        /// builds "begin - end" text, leaving a side blank when its date is missing. ON_PROGRESS
        /// example: Complete 50 of Total 200 gives 25 percent, and Total 0 gives 0. ON_COMPLETE
        /// sets 100 percent; ON_DAMAGE changes nothing but still notifies.
        /// </summary>
        private void onDownloadProgress(DownloadTrackStatus status, DownloadTrackArgs args)
        {
            Logger.debug("ON-DOWNLOAD-PROGRESS: status {0}", status);

            switch (status)
            {
                case DownloadTrackStatus.ON_START:
                    progressData.subStatus = DownloadStatus_Downloading;
                    progressData.elementDownloadPercentage = 0;

                    var binTrack = args.Track;
                    if (binTrack != null)
                    {
                        var strBuf = new AStringBuilder();
                        if (binTrack.BeginDateTime != null)
                        {
                            strBuf.Append(DateUtility.formatDateTime((DateTime)binTrack.BeginDateTime));
                        }
                        strBuf.Append(" - ");
                        if (binTrack.EndDateTime != null)
                        {
                            strBuf.Append(DateUtility.formatDateTime((DateTime)binTrack.EndDateTime));
                        }

                        progressData.currentDownloadInfo = strBuf.ToString();
                    }
                    break;

                case DownloadTrackStatus.ON_PROGRESS:
                    double WorkDone = 0;
                    if (args.Total != 0)
                    {
                        WorkDone = (args.Complete * 100d) / args.Total;
                    }
                    progressData.elementDownloadPercentage = WorkDone;
                    var totalTime = DateTime.Today;
                    // Remaining seconds become a time after today's midnight, so 3725 seconds
                    // reads as 01:02:05; the cast drops fractional seconds and a value over a day
                    // rolls into the next date.
                    totalTime = totalTime.Add(new TimeSpan(0, 0, (int)args.RemainingSeconds));
                    progressData.totalTimeLeft = totalTime;
                    break;

                case DownloadTrackStatus.ON_COMPLETE:
                    progressData.elementDownloadPercentage = 100;
                    progressData.subStatus = DownloadStatus_DownloadComplete;
                    break;

                case DownloadTrackStatus.ON_DAMAGE: break;
            }

            notifyAsync(progressData);
        }
    }
}
