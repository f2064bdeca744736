using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.common{
	/// <summary>
	/// Required to build a intensive track.
	/// </summary>
	[IVariableEncoder(Name="trackHeader")]
    public class TrackHeaderIntensive : TrackHeader{
		
		[IEncoder(Order=1, MaskOf="page.listMeasureHeaders", Bits=16, JniDependentBits=true, DeviceType=IDeviceType.INT8_TYPE)][IEncoder16(Order=1, MaskOf="page.listMeasureHeaders", Bits=16, JniDependentBits=true, DeviceType=IDeviceType.UINT_TYPE)]
		private int? samplerMask;
		
		/// <summary>
		/// Encoded only for device type 2.
		/// </summary>
		[IEncoder(Order=2, DeviceType=IDeviceType.UINT_TYPE)]
		private int? samplePerSecond;
		
		/// <summary>
		/// The padding here is 2 bytes shorter than in TrackHeaderCommon (7 and 6 against 9 and 8),
		/// which makes room for the samplePerSecond field.
		/// </summary>
		[IEncoder(Order=3, Blow=false, BinaryFiller=true, MaxByteSize=7)][IEncoder16(Order=3, Blow=false, BinaryFiller=true, MaxByteSize=6)]
		private int? filler;
		
		/// <summary>
		/// Gets the SamplerMask property.
		/// </summary>
		public override int? SamplerMask {
			get {
				return samplerMask;
			} set {
				samplerMask = value;
			}
		}
		
		public override int? TrackID {
			get {
                return TRACK_INTENSIVE;
			}
		}

		/// <summary>
		/// Gets the SamplePerSecond property.
		/// </summary>
		public virtual int? SamplePerSecond {
			get {
				return samplePerSecond;
			} set {
				samplePerSecond = value;
			}
		}

		/// <summary>
		/// Gets the Filler property.
		/// </summary>
		public virtual int? Filler {
			get {
				return filler;
			} set {
				filler = value;
			}
		}
		
	}

}
