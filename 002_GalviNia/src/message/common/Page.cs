/*
 * Models one page made of an eight-field header, a track header chosen through TrackHeaderFactory,
 * a map of MeasureHeader entries and a list of PageMeasure entries. The class is registered under
 * the name "page", which is the root that the "page." paths in MeasureHeader and PageMeasure start
 * from. Several fields refer to others by name. pageSize is the SizeOf of listMeasures and its
 * Loop count, pageType is the factory key, and the track header's samplerMask masks the header
 * map.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;
using TorneLor.utility;
using GalviNia.message.factory;
using System.Collections.Generic;
using System;
namespace GalviNia.message.common
{

	[IVariableEncoder(Name = "page")]
	public class Page
	{
		#region HEADER

		[IEncoder(Order = 1, DeviceType = IDeviceType.BYTE_TYPE)]
		private int? headerStartingTag = null;
		
		public virtual int? HeaderStartingTag
		{
			get{
				return headerStartingTag;
			}
			set{
				this.headerStartingTag = value;
			}
		}




		[IEncoder(Order = 2, DeviceType = IDeviceType.UINT_TYPE)]
		private int? pageVersion = null;	
		
		public virtual int? PageVersion
		{
			get{
				return pageVersion;
			}
			set{
				this.pageVersion = value;
			}
		}




		[IEncoder(Order = 3, DeviceType = IDeviceType.DATETIME_TYPE)]
		private DateTime? dateTime = null;
		
		public virtual DateTime? DateTime
		{
			get{
				return dateTime;
			}
			set{
				this.dateTime = value;
			}
		}




		[IEncoder(Order = 4, DeviceType = IDeviceType.ULONG_TYPE)]
		private int? counter = null;
		
		public virtual int? Counter
		{
			get{
				return counter;
			}
			set{
				this.counter = value;
			}
		}




		[IEncoder(Order = 5, DeviceType = IDeviceType.UINT_TYPE)]
		private int? pageNumber = null;	
		
		public virtual int? PageNumber
		{
			get{
				return pageNumber;
			}
			set{
				this.pageNumber = value;
			}
		}




		[IEncoder(Order = 6, DeviceType = IDeviceType.BYTE_TYPE)]
		private int? pageType = null;
		
		public virtual int? PageType
		{
			get{
				return pageType;
			}
			set{
				this.pageType = value;
			}
		}




		/// <summary>
		/// Its Order 7 comes before the Order 11 of listMeasures, which it sizes and whose Loop
		/// names it.
		/// </summary>
		[IEncoder(Order = 7, SizeOf = "listMeasures", DeviceType = IDeviceType.UINT_TYPE)]
		private int? pageSize = null;
		
		public virtual int? PageSize
		{
			get{
				return pageSize;
			}
			set{
				this.pageSize = value;
			}
		}




		[IEncoder(Order = 8, DeviceType = IDeviceType.ULONG_TYPE)]
		private long? crc = null;
		
		public virtual long? Crc
		{
			get{
				return this.crc;
			}
			set{
				this.crc = value;
			}
		}

		#endregion HEADER

		/// <summary>
		/// The setter copies value.TrackID into pageType so the factory key matches the header, and
		/// a null header leaves pageType as it was. Setting PageType after TrackHeader overwrites
		/// that copy. For example, a header with TrackID 3 gives PageType 3 until PageType is set
		/// again.
		/// </summary>
		[IEncoder(Order = 9), IClassEncoder(FactoryKey = "pageType", Factory = typeof(TrackHeaderFactory))]
		private TrackHeader trackHeader = null;	
		
		public virtual TrackHeader TrackHeader
		{
			get{
				return trackHeader;
			}
			set{
				this.trackHeader = value;
				if(value != null)
				pageType = value.TrackID;
			}
		}




		[IEncoder(Order = 10), IMapEncoder(Mask = "trackHeader.samplerMask", Value = typeof(MeasureHeader))]
		private SortedMap<int?, MeasureHeader> listMeasureHeaders = null;
		
		public virtual SortedMap<int?, MeasureHeader> ListMeasureHeaders
		{
			get{
				return listMeasureHeaders;
			}
			set{
				this.listMeasureHeaders = value;
			}
		}




		[IEncoder(Order = 11), ICollectionEncoder(Value = typeof(PageMeasure), Loop = "pageSize")]
		private List<PageMeasure> listMeasures = null;
		
		public virtual List<PageMeasure> ListMeasures
		{
			get{
				return listMeasures;
			}
			set{
				this.listMeasures = value;
			}
		}
	}
}
