/*
 * Holds one measure row as a StatusReport and a report map. The StatusReport is masked by the
 * track header's statusMask with RequireMask false. The report map is masked by the same
 * samplerMask as the page's header map, and each report is also tied to its header's reportMask.
 */
using GalviNia.encode.annotation;
using GalviNia.message.status;
using TorneLor.utility;
namespace GalviNia.message.common
{

	public class PageMeasure
	{
	


		[IEncoder(Order = 1), IClassEncoder(Mask = "page.trackHeader.statusMask", RequireMask = false)]
		private StatusReport status = null;
		
		public virtual StatusReport Status
		{
			get{
				return this.status;
			}
			set{
				this.status = value;
			}
		}




		[IEncoder(Order = 2), IMapEncoder(Mask = "page.trackHeader.samplerMask", ValueMask = "page.listMeasureHeaders{}.reportMask", Value = typeof(MeasureReport))]
		private SortedMap<int?, MeasureReport> listReports = null;
		
		public virtual SortedMap<int?, MeasureReport> ListReports
		{
			get{
				return listReports;
			}
			set{
				this.listReports = value;
			}
		}
	}
}
