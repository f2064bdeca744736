/*
 * Status report payload ranked as cause, report date, a 16-bit sampler mask, a map of measures, a
 * 64-bit status mask, then a StatusReport. samplerMask is marked MaskOf listMeasures and is its
 * IMapEncoder Mask. statusMask is marked MaskOf status and is its IClassEncoder Mask. OperationID
 * is fixed at STATUS_REPORT (204).
 */
namespace GalviNia.message.sms {
	
	using System;
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	using HashMap = GalviNia.utility.HashMap<int?, int?>;
	using IMapEncoder = GalviNia.encode.annotation.IMapEncoder;
	using IClassEncoder = GalviNia.encode.annotation.IClassEncoder;
	using StatusReport = GalviNia.message.status.StatusReport;
	
	public class SmsStatusReport: SmsMessage {
		
		/// <summary>
		/// Uses the SAMPLERMASK device type but is marked MaskOf nothing.
		/// </summary>
		[IEncoder(Order = 1, DeviceType = DeviceTypeConstants.SAMPLERMASK)]
		private int? cause;
		
		[IEncoder(Order = 2, DeviceType = DeviceTypeConstants.DATE)]
		private System.Nullable<DateTime> reportDateTime;
		
		[IEncoder(Order = 3, MaskOf = "listMeasures", Bits = 16, JniDependentBits = true, DeviceType = DeviceTypeConstants.SAMPLERMASK)]
		private int? samplerMask;
		
		/// <summary>
		/// Map values are declared as int and carry the BINARY32 device type.
		/// </summary>
		[IMapEncoder(Mask = "samplerMask", Value = typeof(int)), IEncoder(Order = 4, DeviceType = DeviceTypeConstants.BINARY32)]
		private HashMap listMeasures;
		
		/// <summary>
		/// A long rather than an int, with the BINARY64 device type, unlike the other masks here.
		/// </summary>
		[IEncoder(Order = 5, MaskOf = "status", DeviceType = DeviceTypeConstants.BINARY64)]
		private long? statusMask;
		
		[IEncoder(Order = 6), IClassEncoder(Mask = "statusMask")]
		private StatusReport status;
		
		public virtual int? SamplerMask {
			get {
				return samplerMask;
			}
			
			set {
				this.samplerMask = value;
			}
		}
		
		
		public virtual HashMap ListMeasures {
			get {
				return listMeasures;
			}
			
			set {
				this.listMeasures = value;
			}
		}
		
		public override int? OperationID {
			get {
				return SmsMessage.STATUS_REPORT;
			}
		}
		
		
		public virtual long? StatusMask {
			get {
				return statusMask;
			}
			
			set {
				this.statusMask = value;
			}
		}
		
		
		public virtual StatusReport Status {
			get {
				return status;
			}
			
			set {
				this.status = value;
			}
		}
		
		
		public virtual System.Nullable<DateTime> ReportDateTime {
			get {
				return reportDateTime;
			}
			
			set {
				this.reportDateTime = value;
			}
		}
		
		
		public virtual int? Cause {
			get {
				return cause;
			}
			
			set {
				this.cause = value;
			}
		}

	}

}
