/*
 * Describes the track 4 header for the encoder, registered under the variable name trackHeader,
 * with a sampler mask, a status mask and a filler. TrackID returns IDeviceTrack_Fields.TRACK_4 and
 * has no setter.
 */
using System;
using GalviNia.action.device;
using GalviNia.action;
using GalviNia.message;
using GalviNia.message.id;
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.common
{

	/// <summary>
	/// Track 4 report
	/// </summary>
	[IVariableEncoder(Name = "trackHeader")]
	public class TrackHeaderReport : TrackHeader
	{
		/// <summary>
		/// Two attribute sets describe the same 16-bit mask over page.listMeasureHeaders, both with
		/// JniDependentBits. IEncoder types it INT8_TYPE and IEncoder16 types it UINT_TYPE.
		/// </summary>
		[IEncoder(Order = 1, MaskOf = "page.listMeasureHeaders", Bits = 16, JniDependentBits =  true, DeviceType = IDeviceType.INT8_TYPE),
		 IEncoder16(Order = 1, MaskOf = "page.listMeasureHeaders", Bits = 16, JniDependentBits = true, DeviceType = IDeviceType.UINT_TYPE)]
		private Nullable<int> samplerMask;
		/// <summary>
		/// The mask is tied to the status of each entry in page.listMeasures and typed
		/// LONGLONG_TYPE, so it is held as a long? rather than an int?.
		/// </summary>
		[IEncoder(Order = 2, MaskOf = "page.listMeasures[].status", DeviceType = IDeviceType.LONGLONG_TYPE)]
        private Nullable<long> statusMask;
		/// <summary>
		/// The filler's size depends on the attribute: MaxByteSize is 1 under IEncoder and 0 under
		/// IEncoder16, and both mark it BinaryFiller with Blow = false.
		/// </summary>
		[IEncoder16(Order = 3, Blow = false, BinaryFiller = true, MaxByteSize = 0),
         IEncoder(Order = 3, Blow = false, BinaryFiller = true, MaxByteSize = 1)]
		private Nullable<int> filler;
		/// <returns> the samplerMask </returns>
		public override Nullable<int> SamplerMask
		{
			get
			{
				return samplerMask;
			}
			set
			{
			    this.samplerMask = value;
			}
		}

		/// <returns> the trackID </returns>
		public override Nullable<int> TrackID
		{
			get
			{
				return IDeviceTrack_Fields.TRACK_4;
			}
		}

		/// <returns> the statusMask </returns>
		public virtual Nullable<long> StatusMask
		{
			get
			{
				return statusMask;
			}
			set
			{
			    this.statusMask = value;
			}
		}


		/// <returns> the filler </returns>
		public virtual Nullable<int> Filler
		{
			get
			{
				return filler;
			}
			set
			{
			    this.filler = value;
			}
		}
	}

}
