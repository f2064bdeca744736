/*
 * Describes the track 7 header, registered as trackHeader: a sampler mask, then on and off times,
 * then three millisecond timings, numbered 1 to 6 for IEncoder. Every field is also marked
 * IEncoderP(Exclude = true). TrackID is fixed to IDeviceTrack_Fields.TRACK_7, and the other
 * properties are plain accessors.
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
    /// Track 7 report
    /// </summary>
    [IVariableEncoder(Name = "trackHeader")]
	public class TrackHeaderResampledIntensive : TrackHeader
	{
        /// <summary>
        /// Same 16-bit, JniDependentBits mask over page.listMeasureHeaders as the track 4 header,
        /// but with a single IEncoder attribute.
        /// </summary>
        [IEncoder(Order = 1, MaskOf = "page.listMeasureHeaders", Bits = 16, JniDependentBits =  true, DeviceType = IDeviceType.INT8_TYPE),
         IEncoderP(Exclude = true)]
        private Nullable<int> samplerMask;
		/// <summary>
		/// timeOn and timeOff are typed BYTE_TYPE, while the three millisecond timings are typed
		/// UINT_TYPE.
		/// </summary>
		[IEncoder(Order = 2, DeviceType = IDeviceType.BYTE_TYPE),
         IEncoderP(Exclude = true)]
        private Nullable<int> timeOn;
		[IEncoder(Order = 3, DeviceType = IDeviceType.BYTE_TYPE),
         IEncoderP(Exclude = true)]
        private Nullable<int> timeOff;
		/// <summary>
		/// Orders 4 to 6 run wait, measure, sample. The properties further down are declared in
		/// another order, which leaves these numbers unchanged.
		/// </summary>
		[IEncoder(Order = 4, DeviceType = IDeviceType.UINT_TYPE),
         IEncoderP(Exclude = true)]
        private Nullable<int> timeWaitMillis;
		[IEncoder(Order = 5, DeviceType = IDeviceType.UINT_TYPE),
         IEncoderP(Exclude = true)]
        private Nullable<int> timeMeasureMillis;
		[IEncoder(Order = 6, DeviceType = IDeviceType.UINT_TYPE),
         IEncoderP(Exclude = true)]
        private Nullable<int> timeSampleMillis;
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

		/// <summary>
		/// Returns track id.</summary>
		/// <returns> the trackID </returns>
		public override Nullable<int> TrackID
		{
			get
			{
				return IDeviceTrack_Fields.TRACK_7;
			}
		}

		/// <returns> the timeMeasureMillis </returns>
		public virtual Nullable<int> TimeMeasureMillis
		{
			get
			{
				return timeMeasureMillis;
			}
			set
			{
			    this.timeMeasureMillis = value;
			}
		}

		/// <returns> the timeOff </returns>
		public virtual Nullable<int> TimeOff
		{
			get
			{
				return timeOff;
			}
			set
			{
			    this.timeOff = value;
			}
		}

		/// <returns> the timeOn </returns>
		public virtual Nullable<int> TimeOn
		{
			get
			{
				return timeOn;
			}
			set
			{
			    this.timeOn = value;
			}
		}

		/// <returns> the timeSampleMillis </returns>
		public virtual Nullable<int> TimeSampleMillis
		{
			get
			{
				return timeSampleMillis;
			}
			set
			{
			    this.timeSampleMillis = value;
			}
		}

		/// <returns> the timeWaitMillis </returns>
		public virtual Nullable<int> TimeWaitMillis
		{
			get
			{
				return timeWaitMillis;
			}
			set
			{
			    this.timeWaitMillis = value;
			}
		}
	}

}
