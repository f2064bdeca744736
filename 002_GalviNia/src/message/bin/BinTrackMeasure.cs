/*
 * Represents a track-measure message with operation TRACK_MEASURE: a BinMeasureKey identifying the
 * measure, its own begin/end window, sequence and page counters, a page status and an encoded
 * Page. Each put*Track method builds a fresh key with the full sampler mask and a measure and page
 * type pair, then sets the message window, which common tracks can widen around the key dates.
 * BundleData and the bundle schema ID exist in memory only, being excluded from encoding. Device
 * handling gets a DeviceTrackMeasure built from the message header.
 */
using TorneLor.utility;
using GalviNia.action;
using GalviNia.action.device;
using GalviNia.device;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.pressure;
using GalviNia.utility;
using System;
using System.Collections.Generic;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.message.bin
{




	public class BinTrackMeasure : BinMessage
	{
		/// <summary>
		/// Identificativo univoco di una pagina.
		/// </summary>
		[IClassEncoder]
		[IEncoder(Order = 1)]
		private BinMeasureKey key = null;

		[IEncoder(Order = 2, DeviceType = ISampler.SAMPLER_DATATYPE_DATE)]
		private DateTime? beginDateTime = null;

		[IEncoder(Order = 3, DeviceType = ISampler.SAMPLER_DATATYPE_DATE)]
		private DateTime? endDateTime = null;

		[IEncoder(Order = 4, DeviceType = IDeviceType.UINT_TYPE)]
		private int? sequenceProgressive = null;

		[IEncoder(Order = 5, DeviceType = IDeviceType.UINT_TYPE)]
		private int? sequenceSize = null;

		[IEncoder(Order = 6, DeviceType = IDeviceType.UINT_TYPE)]
		private int? pageNumber = null;

		[IEncoder(Order = 7, DeviceType = IDeviceType.UINT_TYPE)]
		private int? pageStatus = null;

		/// <summary>
		/// The page is encoded after all scalar fields; the PageType property prefers its page type
		/// over the key's.
		/// </summary>
		[IEncoder(Order = 8)]
		[IClassEncoder]
		internal Page page = null;

		/// <summary>
		/// Excluded from both encoders, so neither value is written when the message is serialized.
		/// </summary>
		[IEncoder(Exclude = true)]
		[IEncoderP(Exclude = true)]
		internal BundleData bundleData = null;

		[IEncoderP(Exclude = true)]
		[IEncoder(Exclude = true)]
		internal int? bundleSchemaID = null;

		public BinTrackMeasure() : base()
		{
		}

		public BinTrackMeasure(DateTime? keyBeginDateTime, DateTime? keyEndDateTime, int samplerMask, int pageType, int measureType, DateTime? beginDateTime, DateTime? endDateTime) : base()
		{


				// The sampler mask passes through the key's SamplerMask setter and is cut to
				// SAMPLER_FULLMASK; the message dates stay separate from the key dates.
				key = new BinMeasureKey();

				key.BeginDateTime = keyBeginDateTime;

				key.EndDateTime = keyEndDateTime;

				key.SamplerMask = samplerMask;

				key.MeasureType = measureType;

				key.PageType = pageType;


			this.beginDateTime = beginDateTime;

			this.endDateTime = endDateTime;
		}

		public virtual DateTime? BeginDateTime
		{
			get
			{
				return beginDateTime;
			}
			set
			{
				this.beginDateTime = value;
			}
		}



		public virtual int MeasureType
		{
			get
			{
				// Gives 0 when there is no key or its measure type is null or not positive, so
				// callers always get a plain int.
				int? measureType = 0;
				if (key != null && key.MeasureType != null && key.MeasureType > 0)
				{
					measureType = key.MeasureType;
				}
				return measureType.Value;
			}
		}

		public virtual int PageType
		{
			get
			{
				int? pageType = 0;
				// A positive page type on the page wins, then a positive one on the key, otherwise
				// 0.
				if (page != null && page.PageType != null && page.PageType > 0)
				{
					pageType = page.PageType;
				}
				else if (key != null && key.PageType != null && key.PageType > 0)
				{
					pageType = key.PageType;
				}
				return pageType.Value;
			}
		}

		public virtual DateTime? EndDateTime
		{
			get
			{
				return endDateTime;
			}
			set
			{
				this.endDateTime = value;
			}
		}



		public virtual int? SequenceProgressive
		{
			get
			{
				return sequenceProgressive;
			}
			set
			{
				this.sequenceProgressive = value;
			}
		}



		public virtual int? SequenceSize
		{
			get
			{
				return sequenceSize;
			}
			set
			{
				this.sequenceSize = value;
			}
		}



		public virtual int? PageNumber
		{
			get
			{
				return pageNumber;
			}
			set
			{
				this.pageNumber = value;
			}
		}



		public virtual int? PageStatus
		{
			get
			{
				return pageStatus;
			}
			set
			{
				this.pageStatus = value;
			}
		}



		public override int? OperationID
		{
			get
			{
				return TRACK_MEASURE;
			}
		}

		public virtual Page Page
		{
			get
			{
				return page;
			}
			set
			{
				this.page = value;
			}
		}



		public virtual BundleData BundleData
		{
			get
			{
				return bundleData;
			}
			set
			{
				this.bundleData = value;
			}
		}



		public virtual int? BundleSchemaID
		{
			get
			{
				return bundleSchemaID;
			}
			set
			{
				this.bundleSchemaID = value;
			}
		}



		public virtual BinMeasureKey Key
		{
			get
			{
				return key;
			}
			set
			{
				this.key = value;
			}
		}



		public virtual ICollection<EventPage> EventsPages
		{
			get
			{
				// Only an EventBundleData carries event pages; any other bundle, or none, yields
				// null rather than an empty collection.
				if (bundleData != null && bundleData is EventBundleData)
				{
					return ((EventBundleData) bundleData).EventsPages;
				}
				return null;
			}
		}

		public virtual bool hasDates()
		{
			return beginDateTime != null && endDateTime != null;
		}

		public virtual void putReportTrack()
		{
			// Report tracks set no dates on the key or the message, so any earlier message dates
			// stay as they were.
			key = new BinMeasureKey();
			key.MeasureType = IMeasureType.MEASURE_TYPE_REPORT;
			key.SamplerMask = ISampler.SAMPLER_FULLMASK;
			key.PageType = IPageType.PAGE_TYPE_REPORT;
			this.Key = key;
		}

		public virtual void putCommonTrack(DateTime beginDateTime, DateTime endDateTime, bool enlarge)
		{
			if (enlarge)
			{
				// Widens by five minutes on each side: a 10:00 to 11:00 track gets a message
				// window of 09:55 to 11:05 while the key keeps 10:00 to 11:00.
				putCommonTrack(beginDateTime, endDateTime, 5, 5);
			}
			else
			{
				putCommonTrack(beginDateTime, endDateTime, 0, 0);
			}
		}

		public virtual void putCommonTrack(DateTime beginDateTime, DateTime endDateTime, int enlargeBefore, int enlargeAfter)
		{
			key = new BinMeasureKey();
			key.MeasureType = IMeasureType.MEASURE_TYPE_LONG;
			key.BeginDateTime = beginDateTime;
			key.EndDateTime = endDateTime;
			key.SamplerMask = ISampler.SAMPLER_FULLMASK;
			key.PageType = IPageType.PAGE_TYPE_COMMON;

			DateTime? keyBeginDateTime = beginDateTime;
			DateTime? keyEndDateTime = endDateTime;
			// Only positive amounts widen; zero or negative values leave that side at the key
			// date. Despite their names these variables hold the message window, not the key's
			// dates.
			if (enlargeBefore > 0 || enlargeAfter > 0)
			{
				if (enlargeBefore > 0)
				{
					keyBeginDateTime = DateUtility.addTime(keyBeginDateTime.Value, DateUtility.CALENDAR.MINUTE, -1 * enlargeBefore);
				}
				if (enlargeAfter > 0)
				{
					keyEndDateTime = DateUtility.addTime(keyEndDateTime.Value, DateUtility.CALENDAR.MINUTE, enlargeAfter);
				}
			}
			BeginDateTime = keyBeginDateTime;
			EndDateTime = keyEndDateTime;
			Key = key;
		}

		/// <summary>
		/// Intensive and resampled intensive tracks differ only in page type; both use
		/// MEASURE_TYPE_IOFF and set the message window equal to the key dates with no widening.
		/// </summary>
		public virtual void putIntensiveTrack(DateTime beginDateTime, DateTime endDateTime)
		{
			key = new BinMeasureKey();
			key.MeasureType = IMeasureType.MEASURE_TYPE_IOFF;
			key.BeginDateTime = beginDateTime;
			key.EndDateTime = endDateTime;
			key.SamplerMask = ISampler.SAMPLER_FULLMASK;
			key.PageType = IPageType.PAGE_TYPE_INTENSIVE;
			BeginDateTime = beginDateTime;
			EndDateTime = endDateTime;
			Key = key;
		}

		public virtual void putResampledIntensiveTrack(DateTime beginDateTime, DateTime endDateTime)
		{
			key = new BinMeasureKey();
			key.MeasureType = IMeasureType.MEASURE_TYPE_IOFF;
			key.BeginDateTime = beginDateTime;
			key.EndDateTime = endDateTime;
			key.SamplerMask = ISampler.SAMPLER_FULLMASK;
			key.PageType = IPageType.PAGE_TYPE_RESAMPLED_INTENSIVE;
			BeginDateTime = beginDateTime;
			EndDateTime = endDateTime;
			Key = key;
		}

		public override string ToString()
		{
			// STATUS reads present only when pageStatus equals IPageStatus.PAGE_PRESENT; a null
			// status also prints MISSING.
			return StringUtility.format("KEY=({0}) DATETIME=({1:dd/MM/yyyy HH:mm:ss}, {2:dd/MM/yyyy HH:mm:ss}) STATUS={3}", key, beginDateTime, endDateTime, hasPageStatus(IPageStatus.PAGE_PRESENT) ? "present" : "MISSING");
		}

		public override IDeviceResponse getDeviceResponse<B>(DeviceInstance<B> instance)
		{
			return new DeviceTrackMeasure<B>(instance, this.header);
		}

		public override void blow()
		{
			ClassUtility.blow(this);
		}

		public virtual bool hasPageStatus(int? pageStatus)
		{
			// Null on either side gives false, so a null status never matches, not even a null
			// argument.
			if (this.pageStatus == null || pageStatus == null)
			{
				return false;
			}
			return this.pageStatus.Equals(pageStatus);
		}

		public virtual bool hasPageType(int? pageType)
		{
			// Tests the key's page type, not the page's, unlike the PageType property.
			if (key == null || key.PageType == null || pageType == null)
			{
				return false;
			}
			return key.PageType.Equals(pageType);
		}

	}

}
