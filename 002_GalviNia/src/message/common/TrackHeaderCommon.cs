/*
 * Track header whose TrackID is always TRACK_COMMON. It holds only a sampler mask, tied by MaskOf
 * to page.listMeasureHeaders, and a binary filler.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.common{
	/// <summary>
	/// Required to build a monitor track.
	/// </summary>
	[IVariableEncoder(Name="trackHeader")]
	public class TrackHeaderCommon : TrackHeader{
		
		[IEncoder(Order=1, MaskOf="page.listMeasureHeaders", Bits=16, JniDependentBits=true, DeviceType=IDeviceType.INT8_TYPE)][IEncoder16(Order=1, MaskOf="page.listMeasureHeaders", Bits=16, JniDependentBits=true, DeviceType=IDeviceType.UINT_TYPE)]
		private int? samplerMask;
		
		/// <summary>
		/// The filler's MaxByteSize is 9 under IEncoder and 8 under IEncoder16, and both variants
		/// set Blow=false and BinaryFiller=true.
		/// </summary>
		[IEncoder(Order=2, Blow=false, BinaryFiller=true, MaxByteSize=9)][IEncoder16(Order=2, Blow=false, BinaryFiller=true, MaxByteSize=8)]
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
                return TRACK_COMMON;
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
