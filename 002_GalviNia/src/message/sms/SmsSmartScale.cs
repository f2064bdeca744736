/*
 * Scale settings for one input. The fields are ranked in declaration order: an input number as one
 * byte, then seven 32-bit values for full scale, offset, limit, and up and down ranges for both
 * the device and the authority.
 */
namespace GalviNia.message.sms {
	
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	
	public class SmsSmartScale {
		
		/// <summary>
		/// The only field with the BYTE device type; all later fields use BINARY32.
		/// </summary>
		[IEncoder(Order = 1, DeviceType = DeviceTypeConstants.BYTE)]
		private int? input;
		
		[IEncoder(Order = 2, DeviceType = DeviceTypeConstants.BINARY32)]
		private int? fullScale;
		
		[IEncoder(Order = 3, DeviceType = DeviceTypeConstants.BINARY32)]
		private int? offset;
		
		[IEncoder(Order = 4, DeviceType = DeviceTypeConstants.BINARY32)]
		private int? limit;
		
		/// <summary>
		/// Device and authority ranges are separate pairs, and no code here relates or checks them
		/// against each other.
		/// </summary>
		[IEncoder(Order = 5, DeviceType = DeviceTypeConstants.BINARY32)]
		private int? deviceUpRange;
		
		[IEncoder(Order = 6, DeviceType = DeviceTypeConstants.BINARY32)]
		private int? deviceDownRange;
		
		[IEncoder(Order = 7, DeviceType = DeviceTypeConstants.BINARY32)]
		private int? authorityUpRange;
		
		[IEncoder(Order = 8, DeviceType = DeviceTypeConstants.BINARY32)]
		private int? authorityDownRange;
		
		/// <summary>
		/// Explicit parameterless constructor that sets nothing, so every field starts null.
		/// </summary>
		public SmsSmartScale() {
		}
		
		public virtual int? Input {
			get {
				return input;
			}
			
			set {
				this.input = value;
			}
		}
		
		
		public virtual int? FullScale {
			get {
				return fullScale;
			}
			
			set {
				this.fullScale = value;
			}
		}
		
		
		public virtual int? Offset {
			get {
				return offset;
			}
			
			set {
				this.offset = value;
			}
		}
		
		
		public virtual int? Limit {
			get {
				return limit;
			}
			
			set {
				this.limit = value;
			}
		}
		
		
		public virtual int? DeviceUpRange {
			get {
				return deviceUpRange;
			}
			
			set {
				this.deviceUpRange = value;
			}
		}
		
		
		public virtual int? DeviceDownRange {
			get {
				return deviceDownRange;
			}
			
			set {
				this.deviceDownRange = value;
			}
		}
		
		
		public virtual int? AuthorityUpRange {
			get {
				return authorityUpRange;
			}
			
			set {
				this.authorityUpRange = value;
			}
		}
		
		
		public virtual int? AuthorityDownRange {
			get {
				return authorityDownRange;
			}
			
			set {
				this.authorityDownRange = value;
			}
		}
		
	}
	
}
