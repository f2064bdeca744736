/*
 * Schedule configuration payload, ranked as a sampler mask, an active mask, then a map from int
 * keys to SmsScheduleMeasure. Only samplerMask is tied to the map, as its MaskOf and as the
 * IMapEncoder Mask. OperationID is fixed at SCHEDULE_CONFIGURATION (202).
 */
namespace GalviNia.message.sms {
	
	using IClassEncoder = GalviNia.encode.annotation.IClassEncoder;
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	using IMapEncoder = GalviNia.encode.annotation.IMapEncoder;
	using HashMap = GalviNia.utility.HashMap<int?, SmsScheduleMeasure>;
	
	public class SmsScheduleConfiguration: SmsMessage {
		
		[IEncoder(Order = 1, MaskOf = "listScheduleMeasures", DeviceType = DeviceTypeConstants.SAMPLERMASK)]
		private int? samplerMask;
		
		/// <summary>
		/// Shares the SAMPLERMASK device type but, unlike samplerMask, is linked to no collection.
		/// </summary>
		[IEncoder(Order = 2, DeviceType = DeviceTypeConstants.SAMPLERMASK)]
		private int? activeMask;
		
		[IMapEncoder(Mask = "samplerMask", Value = typeof(SmsScheduleMeasure))]
		[IEncoder(Order = 3)]
		private HashMap listScheduleMeasures;
		
		public virtual int? SamplerMask {
			get {
				return samplerMask;
			}
			
			set {
				this.samplerMask = value;
			}
		}
		
		
		public virtual int? ActiveMask {
			get {
				return activeMask;
			}
			
			set {
				this.activeMask = value;
			}
		}
		
		
		public virtual HashMap ListScheduleMeasures {
			get {
				return listScheduleMeasures;
			}
			
			set {
				this.listScheduleMeasures = value;
			}
		}
		
		public override int? OperationID {
			get {
				return SmsMessage.SCHEDULE_CONFIGURATION;
			}
		}
		
		
	}

}
