/*
 * Smart configuration payload: a sampler mask followed by a map from int keys to SmsSmartScale.
 * The mask is marked MaskOf the map and is the Mask of its IMapEncoder. OperationID is fixed at
 * SMART_CONFIGURATION (201).
 */
namespace GalviNia.message.sms {
	
	using IClassEncoder = GalviNia.encode.annotation.IClassEncoder;
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	using IMapEncoder = GalviNia.encode.annotation.IMapEncoder;
	using HashMap = GalviNia.utility.HashMap<int?, SmsSmartScale>;
	
	public class SmsSmartConfiguration: SmsMessage {
		
		[IEncoder(Order = 1, MaskOf = "listScales", DeviceType = DeviceTypeConstants.SAMPLERMASK)]
		private int? samplerMask;
		
		[IEncoder(Order = 2), IMapEncoder(Mask = "samplerMask", Value = typeof(SmsSmartScale))]
		private HashMap listScales;
		
		public virtual int? SamplerMask {
			get {
				return samplerMask;
			}
			
			set {
				this.samplerMask = value;
			}
		}
		
		public virtual HashMap ListScales {
			get {
				return listScales;
			}
			
			set {
				this.listScales = value;
			}
		}
		
		public override int? OperationID {
			get {
				return SmsMessage.SMART_CONFIGURATION;
			}
		}
		
	}

}
