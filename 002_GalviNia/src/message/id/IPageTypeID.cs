/*
 * Names and classifies the page types from IPageType, whose constants this class inherits.
 * getPageName gives a display name, getPageFolder turns that name into a folder prefix, and the
 * two track predicates group the cyclic and intensive types. All of the methods are static.
 */
namespace GalviNia.message.id
{
    public class IPageTypeID : IPageType
    {
        public IPageTypeID() { }

        public static string getPageName(int? pageType)
        {
            // Only 1, 2, 4 and 7 have names. RESAMPLE (3), PRESSURE_COMMON (6) and null all return
            // null.
            string name = null;
            if (pageType != null)
            {
                if (pageType == IPageType.PAGE_TYPE_REPORT)
                {
                    name = "Report";
                }
                else if (pageType == IPageType.PAGE_TYPE_COMMON)
                {
                    name = "Common";
                }
                else if (pageType == IPageType.PAGE_TYPE_INTENSIVE)
                {
                    name = "Intensive";
                }
                else if (pageType == IPageType.PAGE_TYPE_RESAMPLED_INTENSIVE)
                {
                    name = "ResampledIntensive";
                }
            }
            return name;
        }

        public static string getPageFolder(int pageType)
        {
            // Example: 4 gives Report followed by a backslash. 3 has no name and gives the empty
            // string, so no separator is ever added for an unnamed type.
            string folder = getPageName(pageType);
            if (folder == null)
            {
                folder = "";
            }
            else
            {
                folder += "\\";
            }
            return folder;
        }

        public static bool isCyclicTrack(int? pageType)
        {
            return pageType != null &&
                (
                    pageType == IPageType.PAGE_TYPE_COMMON ||
                    pageType == IPageType.PAGE_TYPE_INTENSIVE ||
                    pageType == IPageType.PAGE_TYPE_RESAMPLED_INTENSIVE
                );
        }

        public static bool isIntensiveTrack(int? pageType)
        {
            // Each intensive type (2 and 7) is also cyclic, so whenever isIntensiveTrack is true,
            // isCyclicTrack is true as well.
            return pageType != null &&
               (
				    pageType == IPageType.PAGE_TYPE_INTENSIVE ||
                    pageType == IPageType.PAGE_TYPE_RESAMPLED_INTENSIVE
               );
        }
    }
}
