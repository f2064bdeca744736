/*
 * Holds the identity of one stored measure page: a key date range and a sampler mask, the page's
 * own date range, and a page status and tag, all given at construction. Device ID, page type,
 * measure type and source file start empty and are filled in later through their setters.
 * MeasureKey packs the device, key dates, types and mask into a BinMeasureKey. CompareTo orders
 * keys, while hasSameKey matches only the key part of the identity.
 */
using TorneLor.utility;
using TorneLor.io;
using System;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.utility;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.measure
{
	public class PageFileKey : IComparable<PageFileKey>
	{
		private int? deviceID;
		/// <summary>
		/// Both types use -1 when no value is set, and clear() puts them back to -1.
		/// </summary>
		private int measureType = -1;
		private DateTime? keyEndDateTime;
		private DateTime? keyStartDateTime;
		private DateTime? pageEndDateTime;
		private DateTime? pageStartDateTime;
		private int pageStatus;
		private int pageType = -1;
		private int samplerMask;
		private AFile source;
		private string tag;

		/// <summary>
		/// The constructor leaves deviceID null, both types at -1 and source null, so callers set
		/// these through the properties.
		/// </summary>
		public PageFileKey(DateTime? keyStartDateTime, DateTime? keyEndDateTime, int samplerMask, DateTime? pageStartDateTime, DateTime? pageEndDateTime, int pageStatus, string tag)
		{
			this.tag = tag;
			this.keyStartDateTime = keyStartDateTime;
			this.keyEndDateTime = keyEndDateTime;
			this.samplerMask = samplerMask;
			this.pageStatus = pageStatus;
			this.pageStartDateTime = pageStartDateTime;
			this.pageEndDateTime = pageEndDateTime;
		}

		public virtual BinMeasureKey MeasureKey
		{
			get
			{
				// Each read builds a new BinMeasureKey, so changing the returned object does not
				// change this key; tag, status and page dates are not carried over.
				return new BinMeasureKey() {
					DeviceID = deviceID,
					BeginDateTime = keyStartDateTime,
					EndDateTime = keyEndDateTime,
					MeasureType = measureType,
					PageType = pageType,
					SamplerMask = samplerMask
				};
			}
		}

		public virtual bool PagePresent
		{
			get
			{
				return pageStatus == IPageStatus.PAGE_PRESENT;
			}
		}

		public virtual DateTime? KeyStartDateTime
		{
			get
			{
				return keyStartDateTime;
			}
		}

		public virtual DateTime? KeyEndDateTime
		{
			get
			{
				return keyEndDateTime;
			}
		}

		public virtual int SamplerMask
		{
			get
			{
				return samplerMask;
			}
		}

		public virtual DateTime? PageStartDateTime
		{
			get
			{
				return pageStartDateTime;
			}
		}

		public virtual DateTime? PageEndDateTime
		{
			get
			{
				return pageEndDateTime;
			}
		}

		public virtual int PageStatus
		{
			get
			{
				return pageStatus;
			}
			set
			{
				pageStatus = value;
			}
		}

		public virtual string Tag
		{
			get
			{
				return tag;
			}
		}

		public virtual int? DeviceID
		{
			get
			{
				return deviceID;
			}
			set
			{
				deviceID = value;
			}
		}

		public virtual int PageType
		{
			get
			{
				return pageType;
			}
			set
			{
				pageType = value;
			}
		}

		public virtual int MeasureType
		{
			get
			{
				return measureType;
			}
			set
			{
				measureType = value;
			}
		}

		public virtual AFile Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}
		}

		public virtual int CompareTo(PageFileKey o)
		{
			// Comparing a key with itself returns 0 without reading any fields.
			if (this == o)
			{
				return 0;
			}

			// Each call receives the previous result as its first argument, starting from 0, so
			// the order of fields is: key start, key end, sampler mask, page start, page end. Tag,
			// status, device and types play no part, so two keys that differ only in those compare
			// as 0.
			return
			CompareUtility.compare
			(
				CompareUtility.compare
				(
					CompareUtility.compare
					(
						CompareUtility.compare
						(
							CompareUtility.compare
							(
								0,
								keyStartDateTime,
								o.KeyStartDateTime
							),
							keyEndDateTime,
							o.KeyEndDateTime
						),
						samplerMask,
						o.SamplerMask
					),
					pageStartDateTime,
					o.PageStartDateTime
				),
				pageEndDateTime,
				o.PageEndDateTime
			);
		}

		/// <summary>
		/// Unlike the constructor, this sets pageStatus to -1 and samplerMask to 0.
		/// </summary>
		public virtual void clear()
		{
			deviceID = null;
			keyEndDateTime = null;
			keyStartDateTime = null;
			measureType = -1;
			pageEndDateTime = null;
			pageStartDateTime = null;
			pageStatus = -1;
			pageType = -1;
			samplerMask = 0;
			source = null;
			tag = null;
		}

		public virtual bool hasKeyDates()
		{
			return keyStartDateTime != null && keyEndDateTime != null;
		}

		public virtual bool hasPageDates()
		{
			return pageStartDateTime != null && pageEndDateTime != null;
		}

		public virtual bool hasDeviceID()
		{
			// A device ID of 0 or below counts as absent, just like null.
			return deviceID != null && deviceID > 0;
		}

		public override string ToString()
		{
			// The sampler mask is printed in binary form through SamplerUtility.toBinary.
			return StringUtility.format("PAGE FILE KEY=(%s, %s) %s DATETIME=(%s, %s) TAG=%s", keyStartDateTime, keyEndDateTime, SamplerUtility.toBinary(samplerMask), pageStartDateTime, pageEndDateTime, tag);
		}

		private bool sameDates(DateTime? dt1, DateTime? dt2)
		{
			// On DateTime? values, == is true when both are null or both hold the same instant.
			return dt1 == dt2 || dt1 != null && dt1.Equals(dt2);
		}

		public virtual bool hasSameKey(PageFileKey key)
		{
			// Only the key dates and sampler mask are matched; page dates, status, tag and device
			// are ignored, unlike CompareTo, which also weighs the page dates.
			return true && sameDates(keyStartDateTime, key.KeyStartDateTime) && sameDates(keyEndDateTime, key.KeyEndDateTime) && samplerMask == key.SamplerMask;
		}
	}
}
