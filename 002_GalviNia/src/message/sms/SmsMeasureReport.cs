/*
 * Measure report payload, ranked as a 16-bit sampler mask, a measure date, then a map from int
 * keys to SmsMeasureTrack. samplerMask is marked MaskOf the map and is the Mask of its
 * IMapEncoder, so the mask and the map's entries are declared as a pair. OperationID is fixed at
 * MEASURE_REPORT (203).
 */
namespace GalviNia.message.sms {
	
	using System;
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	using IMapEncoder = GalviNia.encode.annotation.IMapEncoder;
	using HashMap = GalviNia.utility.HashMap<int?, SmsMeasureTrack>;
	
	public class SmsMeasureReport: SmsMessage {
		
		/// <summary>
		/// Declared as 16 bits with JniDependentBits set, using the SAMPLERMASK device type.
		/// </summary>
		[IEncoder(Order = 1, MaskOf = "listMeasureTracks", Bits = 16, JniDependentBits = true, DeviceType = DeviceTypeConstants.SAMPLERMASK)]
		private int? samplerMask;
		
		[IEncoder(Order = 2, DeviceType = DeviceTypeConstants.DATE)]
		private System.Nullable<DateTime> measureDate;
		
		[IEncoder(Order = 3), IMapEncoder(Mask = "samplerMask", Value = typeof(SmsMeasureTrack))]
		private HashMap listMeasureTracks;
		
		public virtual int? SamplerMask {
			get {
				return samplerMask;
			}
			
			set {
				this.samplerMask = value;
			}
		}
		
		
		public virtual System.Nullable<DateTime> MeasureDate {
			get {
				return measureDate;
			}
			
			set {
				this.measureDate = value;
			}
		}
		
		
		public virtual HashMap ListMeasureTracks {
			get {
				return listMeasureTracks;
			}
			
			set {
				this.listMeasureTracks = value;
			}
		}
		
		public override int? OperationID {
			get {
				return SmsMessage.MEASURE_REPORT;
			}
		}
		
		
	}

}
