using TorneLor.utility;

namespace GalviNia.message.id
{
    /// <summary>
    /// Page type codes are not contiguous: 5 is unused and 7 is declared before 6, so never derive
    /// them from declaration order.
    /// </summary>
    public class IPageType
    {
        // common page
        public const int PAGE_TYPE_COMMON = 1;
        // intensive samplers page
        public const int PAGE_TYPE_INTENSIVE = 2;
        // resample page
        public const int PAGE_TYPE_RESAMPLE = 3;
        // report page
        public const int PAGE_TYPE_REPORT = 4;
        // enable type 7 for intensive resampled server page
        public const int PAGE_TYPE_RESAMPLED_INTENSIVE = 7;
        // pressure tracks
        public const int PAGE_TYPE_PRESSURE_COMMON = 6;
        public const int COMMON = PAGE_TYPE_COMMON;
        public const int INTENSIVE = PAGE_TYPE_INTENSIVE;
        public const int REPORT = PAGE_TYPE_REPORT;
        public const int PAGE_1 = PAGE_TYPE_COMMON;
    }
}
