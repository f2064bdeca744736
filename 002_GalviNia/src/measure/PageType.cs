using GalviNia.message.id;

namespace GalviNia.measure
{
	/// <summary>
	/// Page kinds met while searching holes in stored tracks: HOLE is the report page type, whose
	/// keys carry no dates, and JIT is the status given to keys built on the fly from page ranges,
	/// which still have to be downloaded.
	/// </summary>
	public enum PageType
	{
		HOLE = IPageType.PAGE_TYPE_REPORT,
		JIT = IPageStatus.PAGE_PENDING
	}
}
