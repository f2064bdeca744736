using System;

using FidoUniversal.domain.id;


namespace FidoUniversal.domain.js
{
    /// <summary>
    /// Progress of the schedule download sent to the page: which schedule of how many, the state
    /// of the whole download and of the current schedule, its percentage and the time left.
    /// </summary>
    public class DownloadProgress
    {
        public const int DownloadStatus_Processing = IFidoDownloadStatus.ON_PROGRESS;
        public const int DownloadStatus_Success = IFidoDownloadStatus.ON_FINISH;
        public const int DownloadStatus_Failure = IFidoDownloadStatus.ON_ERROR;

        public const int DownloadStatus_Downloading = IFidoDownloadStatus.SUBSTATUS_DOWNLOADING;
        public const int DownloadStatus_DownloadComplete = IFidoDownloadStatus.SUBSTATUS_EXPORTING;

        public int status;
        public int subStatus;
        public int processingElement;
        public int totalElements;
        public double elementDownloadPercentage;
        public String currentDownloadInfo;
        public DateTime totalTimeLeft;
    }
}
