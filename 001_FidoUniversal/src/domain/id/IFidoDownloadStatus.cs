/*
 * Download progress codes 0 to 3, plus substatus codes 10 and 11 that name the phase, downloading
 * or exporting.
 */
namespace FidoUniversal.domain.id
{
    public sealed class IFidoDownloadStatus
    {
        public const int ON_START = 0;

        public const int ON_PROGRESS = 1;

        public const int ON_FINISH = 2;

        public const int ON_ERROR = 3;


        public const int SUBSTATUS_DOWNLOADING = 10;

        public const int SUBSTATUS_EXPORTING = 11;
    }
}
