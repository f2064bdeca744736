/*
 * Identifies a measure by page type, measure type, begin and end time and sampler mask. These five
 * fields are the ones encoded, compared, hashed and checked for equality; DeviceID is left out of
 * encoding and of all three. The sampler mask is cut to ISampler.SAMPLER_FULLMASK on both read and
 * write, and the presence checks treat types of zero or below as absent.
 */
using GalviNia.message.id;
using GalviNia.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using TorneLor.utility;
using System;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.message.bin
{


	/// <summary>
	/// Identifies uniques a measure or a continuous set of measures.
	/// </summary>
	public class BinMeasureKey : IComparable<BinMeasureKey>
	{



		/// <summary>
		/// It identifies a measure inside a Page, needed to reconstruct the correct sequence
		/// </summary>
		[IEncoder(Order = 1, DeviceType = IDeviceType.BYTE_TYPE)]
		private int? pageType = null;

		[IEncoder(Order = 2, DeviceType = IDeviceType.BYTE_TYPE)]
		private int? measureType = null;

		/// <summary>
		/// Begin date time of the measure
		/// </summary>
		[IEncoder(Order = 3, DeviceType = ISampler.SAMPLER_DATATYPE_DATE)]
		private DateTime? beginDateTime = null;

		/// <summary>
		/// End date time of the measure
		/// </summary>

		[IEncoder(Order = 4, DeviceType = ISampler.SAMPLER_DATATYPE_DATE)]
		private DateTime? endDateTime = null;

		/// <summary>
		/// Specifies which sampler is enabled in the measure.
		/// 
		/// E.g. 4 (binary 00000100) tells that the measure has registered values on the third sampler,
		/// the fourth byte is nultiplied by 2^3.
		/// 
		/// </summary>
		[IEncoder(Order = 5, DeviceType = IDeviceType.INT8_TYPE)]
		[IEncoder16(Order = 5, DeviceType = IDeviceType.UINT_TYPE)]
		private int? samplerMask = null;

		/// <summary>
		/// Excluded from every encoder and ignored by Equals, GetHashCode and CompareTo, so keys
		/// that differ only in device are equal and sort together.
		/// </summary>
		[IEncoder(Exclude = true, DeviceType = IDeviceType.LONG_TYPE)]
		[IEncoderP(Exclude = true)]
		private int? deviceID = null;

		public virtual int? PageType
		{
			get
			{
				return this.pageType;
			}
			set
			{
				this.pageType = value;
			}
		}



		public virtual int? MeasureType
		{
			get
			{
				return this.measureType;
			}
			set
			{
				this.measureType = value;
			}
		}



		public virtual DateTime? BeginDateTime
		{
			get
			{
				return this.beginDateTime;
			}
			set
			{
				this.beginDateTime = value;
			}
		}



		public virtual DateTime? EndDateTime
		{
			get
			{
				return this.endDateTime;
			}
			set
			{
				this.endDateTime = value;
			}
		}



		public virtual int? SamplerMask
		{
			get
			{
				// Null stays null; any other value is ANDed with SAMPLER_FULLMASK, so bits outside
				// the full mask are dropped, both here and in the setter.
				if (!samplerMask.HasValue)
				{
					return null;
				}
				return samplerMask & ISampler.SAMPLER_FULLMASK; // convert mask
			}
			set
			{
				if (!value.HasValue)
				{
					samplerMask = null;
				}
				else
				{
					samplerMask = value & ISampler.SAMPLER_FULLMASK; // convert mask
				}
			}
		}


		public virtual int CompareTo(BinMeasureKey o)
		{
			// Compares pageType, then measureType, beginDateTime, endDateTime and samplerMask,
			// each CompareUtility.compare call taking the previous result as its first argument.
			// The argument must not be null, because its properties are read directly.
			return CompareUtility.compare(CompareUtility.compare(CompareUtility.compare(CompareUtility.compare(CompareUtility.compare(0, pageType, o.PageType), measureType, o.MeasureType), beginDateTime, o.BeginDateTime), endDateTime, o.EndDateTime), samplerMask, o.SamplerMask);
		}

		public virtual bool hasDates()
		{
			return beginDateTime != null && endDateTime != null;
		}

		public virtual int? DeviceID
		{
			get
			{
				return this.deviceID;
			}
			set
			{
				this.deviceID = value;
			}
		}




		public virtual bool hasPageType()
		{
			// A pageType of 0 or below counts as absent, the same as null; hasMeasureType applies
			// the same rule.
			return pageType != null && pageType > 0;
		}

		public virtual bool hasMeasureType()
		{
			return measureType != null && measureType > 0;
		}

		public override string ToString()
		{
			// Dates print as dd/MM/yyyy HH:mm:ss and the sampler mask as the binary string from
			// SamplerUtility.toBinary.
			return StringUtility.format("{0}, {1}, {2:dd/MM/yyyy HH:mm:ss}, {3:dd/MM/yyyy HH:mm:ss}, {4}", pageType, measureType, beginDateTime, endDateTime, SamplerUtility.toBinary(samplerMask));
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (this.GetType() != obj.GetType())
			{
				return false;
			}

			BinMeasureKey key = (BinMeasureKey) obj;
			// The lifted != on the nullable is false when both are null or both hold the same
			// value, so only a real difference reaches the Equals check; the same pattern repeats
			// for each of the five fields.
			if (this.pageType != key.pageType && (this.pageType == null || !this.pageType.Equals(key.pageType)))
			{
				return false;
			}
			if (this.measureType != key.measureType && (this.measureType == null || !this.measureType.Equals(key.measureType)))
			{
				return false;
			}
			if (this.beginDateTime != key.beginDateTime && (this.beginDateTime == null || !this.beginDateTime.Equals(key.beginDateTime)))
			{
				return false;
			}
			if (this.endDateTime != key.endDateTime && (this.endDateTime == null || !this.endDateTime.Equals(key.endDateTime)))
			{
				return false;
			}
			if (this.samplerMask != key.samplerMask && (this.samplerMask == null || !this.samplerMask.Equals(key.samplerMask)))
			{
				return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			int hashCode = 3;
			// Starting from 3, each field is folded in as 13 times the running value plus its
			// hash, null adding 0; with all fields null the result is 3 * 13^5 = 1113879. The
			// fields match those in Equals, so equal keys hash alike.
			hashCode = 13 * hashCode + (this.pageType != null ? this.pageType.GetHashCode() : 0);
			hashCode = 13 * hashCode + (this.measureType != null ? this.measureType.GetHashCode() : 0);
			hashCode = 13 * hashCode + (this.beginDateTime != null ? this.beginDateTime.GetHashCode() : 0);
			hashCode = 13 * hashCode + (this.endDateTime != null ? this.endDateTime.GetHashCode() : 0);
			hashCode = 13 * hashCode + (this.samplerMask != null ? this.samplerMask.GetHashCode() : 0);
			return hashCode;
		}
	}

}
