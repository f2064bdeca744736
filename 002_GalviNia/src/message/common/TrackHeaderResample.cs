/*
 * Describes the track 3 header, registered as trackHeader, holding a sampler mask and a
 * samples-per-record count. TrackID is fixed to IDeviceTrack_Fields.TRACK_3.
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

	[IVariableEncoder(Name = "trackHeader")]
	public class TrackHeaderResample : TrackHeader
	{
		/// <summary>
		/// This field is declared first but given Order 2, while samplerMask below carries Order 1,
		/// so declaration order and Order values disagree in this class.
		/// </summary>
		[IEncoder(Order = 2, DeviceType = IDeviceType.UINT_TYPE)]
		private Nullable<int> samplePerRecord;
		/// <summary>
		/// Unlike the track 4 and track 7 headers, this mask sets no Bits or JniDependentBits, only
		/// INT8_TYPE.
		/// </summary>
		[IEncoder(Order = 1, MaskOf = "page.listMeasureHeaders", DeviceType = IDeviceType.INT8_TYPE)]
		private Nullable<int> samplerMask;
        

        /// <summary>
        /// Returns samplerMask.</summary>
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

		/// <returns> the samplePerRecord </returns>
		public virtual Nullable<int> SamplePerRecord
		{
			get
			{
				return samplePerRecord;
			}
			set
			{
			    this.samplePerRecord = value;
			}
		}

		/// <summary>
		/// Returns track ID.</summary>
		/// <returns> the trackID </returns>
		public override Nullable<int> TrackID
		{
			get
			{
				return IDeviceTrack_Fields.TRACK_3;
			}
		}
	}

}
