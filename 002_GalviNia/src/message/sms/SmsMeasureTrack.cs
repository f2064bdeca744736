/*
 * One measure track: a 16-bit reportMask of the MEASURETYPE device type, followed by a
 * MeasureReport. The mask is marked MaskOf the report and is the Mask of the report's
 * IClassEncoder.
 */
namespace GalviNia.message.sms {
	
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	using IClassEncoder = GalviNia.encode.annotation.IClassEncoder;
	using MeasureReport = GalviNia.message.common.MeasureReport;
	
	public class SmsMeasureTrack {
		
		[IEncoder(Order = 1, MaskOf = "report", Bits = 16, DeviceType = DeviceTypeConstants.MEASURETYPE)]
		private int? reportMask;
		
		[IEncoder(Order = 2), IClassEncoder(Mask = "reportMask")]
		private MeasureReport report;
		
		public virtual MeasureReport Report {
			get {
				return report;
			}
			
			set {
				this.report = value;
			}
		}
		
		public virtual int? ReportMask {
			get {
				return reportMask;
			}
			
			set {
				this.reportMask = value;
			}
		}
		
	}

}
