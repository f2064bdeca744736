/*
 * Schedule for one measure, made of two pairs of a recurrence and a length, one for resampling and
 * one for intensive sampling. The Disabled properties derive from the lengths alone.
 */
namespace GalviNia.message.sms {
	
	using IDeviceType = GalviNia.encode.IDeviceType;
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	
	public class SmsScheduleMeasure {
		
		[IEncoder(Order = 1, DeviceType = DeviceTypeConstants.MEASURESCHEDULE)]
		private RecurrentDate resampleRepeat;
		
		[IEncoder(Order = 2, DeviceType = IDeviceType.UINT_TYPE)]
		private int? resampleLength;
		
		[IEncoder(Order = 3, DeviceType = DeviceTypeConstants.MEASURESCHEDULE)]
		private RecurrentDate intensiveRepeat;
		
		[IEncoder(Order = 4, DeviceType = IDeviceType.UINT_TYPE)]
		private int? intensiveLength;
		
		/// <summary>
		/// True when intensiveLength is null or 0. For example, a length of 0 reports disabled even
		/// if IntensiveRepeat is set, and a length of 5 reports enabled even if IntensiveRepeat is
		/// null.
		/// </summary>
		public virtual bool IntensiveDisabled {
			get {
				return intensiveLength == null || intensiveLength == 0;
			}
		}
		
		
		/// <summary>
		/// Same rule as IntensiveDisabled, applied to resampleLength.
		/// </summary>
		public virtual bool ResampleDisabled {
			get {
				return resampleLength == null || resampleLength == 0;
			}
		}
		
		
		public virtual RecurrentDate ResampleRepeat {
			get {
				return resampleRepeat;
			}
			
			set {
				this.resampleRepeat = value;
			}
		}
		
		
		public virtual int? ResampleLength {
			get {
				return resampleLength;
			}
			
			set {
				this.resampleLength = value;
			}
		}
		
		
		public virtual RecurrentDate IntensiveRepeat {
			get {
				return intensiveRepeat;
			}
			
			set {
				this.intensiveRepeat = value;
			}
		}
		
		
		public virtual int? IntensiveLength {
			get {
				return intensiveLength;
			}
			
			set {
				this.intensiveLength = value;
			}
		}
		
	}

}
