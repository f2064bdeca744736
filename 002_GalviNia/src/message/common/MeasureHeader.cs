/*
 * Describes one input's scaling and range settings as ten nullable fields, Orders 1 to 10, each
 * behind a virtual pass-through property. Seven LONG24_TYPE fields follow a BYTE_TYPE Input.
 * ReportMask links by path to each measure's report map, and Filler is a binary filler of up to 8
 * bytes.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;
namespace GalviNia.message.common
{
	public class MeasureHeader
	{
		
		
		
		
		/// <summary>
		/// Input is declared as one byte on the device side, though the property accepts any int.
		/// </summary>
		[IEncoder(Order = 1, DeviceType = IDeviceType.BYTE_TYPE)]
		private int? input = null;
		
		public virtual int? Input
		{
			get{
				return input;
			}
			set{
				this.input = value;
			}
		}




		[IEncoder(Order = 2, DeviceType = IDeviceType.LONG24_TYPE)]
		private int? fullScale = null;
		
		public virtual int? FullScale
		{
			get{
				return fullScale;
			}
			set{
				this.fullScale = value;
			}
		}




		[IEncoder(Order = 3, DeviceType = IDeviceType.LONG24_TYPE)]
		private int? offset = null;
		
		public virtual int? Offset
		{
			get{
				return offset;
			}
			set{
				this.offset = value;
			}
		}




		[IEncoder(Order = 4, DeviceType = IDeviceType.LONG24_TYPE)]
		private int? limit = null;
		
		public virtual int? Limit
		{
			get{
				return limit;
			}
			set{
				this.limit = value;
			}
		}




		[IEncoder(Order = 5, DeviceType = IDeviceType.LONG24_TYPE)]
		private int? deviceUpRange = null;	
		
		public virtual int? DeviceUpRange
		{
			get{
				return deviceUpRange;
			}
			set{
				this.deviceUpRange = value;
			}
		}




		[IEncoder(Order = 6, DeviceType = IDeviceType.LONG24_TYPE)]
		private int? deviceDownRange = null;
		
		public virtual int? DeviceDownRange
		{
			get{
				return deviceDownRange;
			}
			set{
				this.deviceDownRange = value;
			}
		}




		[IEncoder(Order = 7, DeviceType = IDeviceType.LONG24_TYPE)]
		private int? authorityUpRange = null;
		
		public virtual int? AuthorityUpRange
		{
			get{
				return authorityUpRange;
			}
			set{
				this.authorityUpRange = value;
			}
		}




		[IEncoder(Order = 8, DeviceType = IDeviceType.LONG24_TYPE)]
		private int? authorityDownRange = null;
		
		public virtual int? AuthorityDownRange
		{
			get{
				return authorityDownRange;
			}
			set{
				this.authorityDownRange = value;
			}
		}




		/// <summary>
		/// MaskOf points at the listReports map in every PageMeasure of the page. PageMeasure's
		/// ValueMask points back at page.listMeasureHeaders{}.reportMask. Renaming either field, or
		/// the page name, leaves the path strings no longer matching.
		/// </summary>
		[IEncoder(Order = 9, MaskOf = "page.listMeasures[].listReports{}", DeviceType = IDeviceType.INT_TYPE)]
		private int? reportMask = null;
		
		public virtual int? ReportMask
		{
			get{
				return reportMask;
			}
			set{
				this.reportMask = value;
			}
		}




		/// <summary>
		/// Filler carries BinaryFiller and Blow = false with MaxByteSize 8, and it is the only
		/// field here with no DeviceType.
		/// </summary>
		[IEncoder(Order = 10, Blow = false, BinaryFiller = true, MaxByteSize = 8)]
		private int? filler = null;	
		
		public virtual int? Filler
		{
			get{
				return filler;
			}
			set{
				this.filler = value;
			}
		}
	}
}
