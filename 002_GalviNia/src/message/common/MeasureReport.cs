/*
 * Holds the statistics for one sampled input as sixteen nullable fields behind pass-through
 * properties. The fields are declared out of sequence but numbered by Order from 1 to 16 with no
 * gaps. By Order they run Value, Min, MinTime, Mean, Median, Mode, Max, MaxTime and Sqm, then the
 * device and authority range lengths and counts, and last Variability. Value uses LONG24_TYPE,
 * Variability uses BYTE_TYPE, and every other field is LONG_TYPE. PageMeasure keeps these reports
 * in a map masked like the page's MeasureHeader map.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;
namespace GalviNia.message.common
{
	public class MeasureReport
	{
	
	
		/// <summary>
		/// Declaration position does not match Order here. AuthorityDownRangeCount is listed first
		/// but has Order 15, after AuthorityUpRangeCount (14) and the four range lengths (10 to
		/// 13).
		/// </summary>
		[IEncoder(Order = 15, DeviceType = IDeviceType.LONG_TYPE)]
		private int? authorityDownRangeCount = null;
		
		public virtual int? AuthorityDownRangeCount
		{
			get{
				return authorityDownRangeCount;
			}
			set{
				this.authorityDownRangeCount = value;
			}
		}




		/// <summary>
		/// Order 13 puts AuthorityDownRangeLength after AuthorityUpRangeLength (12) and before
		/// AuthorityUpRangeCount (14), so the authority lengths and counts interleave. The device
		/// ranges have lengths only (10 and 11).
		/// </summary>
		[IEncoder(Order = 13, DeviceType = IDeviceType.LONG_TYPE)]
		private int? authorityDownRangeLength = null;
		
		public virtual int? AuthorityDownRangeLength
		{
			get{
				return authorityDownRangeLength;
			}
			set{
				this.authorityDownRangeLength = value;
			}
		}




		[IEncoder(Order = 14, DeviceType = IDeviceType.LONG_TYPE)]
		private int? authorityUpRangeCount = null;
		
		public virtual int? AuthorityUpRangeCount
		{
			get{
				return authorityUpRangeCount;
			}
			set{
				this.authorityUpRangeCount = value;
			}
		}




		[IEncoder(Order = 12, DeviceType = IDeviceType.LONG_TYPE)]
		private int? authorityUpRangeLength = null;
		
		public virtual int? AuthorityUpRangeLength
		{
			get{
				return authorityUpRangeLength;
			}
			set{
				this.authorityUpRangeLength = value;
			}
		}




		[IEncoder(Order = 11, DeviceType = IDeviceType.LONG_TYPE)]
		private int? deviceDownRangeLength = null;
		
		public virtual int? DeviceDownRangeLength
		{
			get{
				return deviceDownRangeLength;
			}
			set{
				this.deviceDownRangeLength = value;
			}
		}




		[IEncoder(Order = 10, DeviceType = IDeviceType.LONG_TYPE)]
		private int? deviceUpRangeLength = null;
		
		public virtual int? DeviceUpRangeLength
		{
			get{
				return deviceUpRangeLength;
			}
			set{
				this.deviceUpRangeLength = value;
			}
		}
		
		
		
		




		[IEncoder(Order = 7, DeviceType = IDeviceType.LONG_TYPE)]
		private int? max = null;
		
		public virtual int? Max
		{
			get{
				return max;
			}
			set{
				this.max = value;
			}
		}




		[IEncoder(Order = 8, DeviceType = IDeviceType.LONG_TYPE)]
		private int? maxTime = null;
		
		public virtual int? MaxTime
		{
			get{
				return maxTime;
			}
			set{
				this.maxTime = value;
			}
		}




		[IEncoder(Order = 4, DeviceType = IDeviceType.LONG_TYPE)]
		private int? mean = null;	
		
		public virtual int? Mean
		{
			get{
				return mean;
			}
			set{
				this.mean = value;
			}
		}




		[IEncoder(Order = 5, DeviceType = IDeviceType.LONG_TYPE)]
		private int? median = null;
		
		public virtual int? Median
		{
			get{
				return median;
			}
			set{
				this.median = value;
			}
		}




		[IEncoder(Order = 2, DeviceType = IDeviceType.LONG_TYPE)]
		private int? min = null;
		
		public virtual int? Min
		{
			get{
				return min;
			}
			set{
				this.min = value;
			}
		}




		[IEncoder(Order = 3, DeviceType = IDeviceType.LONG_TYPE)]
		private int? minTime = null;	
		
		public virtual int? MinTime
		{
			get{
				return minTime;
			}
			set{
				this.minTime = value;
			}
		}




		[IEncoder(Order = 6, DeviceType = IDeviceType.LONG_TYPE)]
		private int? mode = null;
		
		public virtual int? Mode
		{
			get{
				return mode;
			}
			set{
				this.mode = value;
			}
		}




		[IEncoder(Order = 9, DeviceType = IDeviceType.LONG_TYPE)]
		private int? sqm = null;
		
		public virtual int? Sqm
		{
			get{
				return sqm;
			}
			set{
				this.sqm = value;
			}
		}




		/// <summary>
		/// The field and the setter's implicit parameter share the name value. The getter reads the
		/// field, while the setter needs this.value to reach it, since a bare value there is the
		/// incoming argument.
		/// </summary>
		[IEncoder(Order = 1, DeviceType = IDeviceType.LONG24_TYPE)]
		private int? value = null;
		
		public virtual int? Value
		{
			get{
				return value;
			}
			set{
				this.value = value;
			}
		}




		/// <summary>
		/// Variability is the last field by Order and the only one sized as a single byte.
		/// </summary>
		[IEncoder(Order = 16, DeviceType = IDeviceType.BYTE_TYPE)]
		private int? variability = null;	
		
		public virtual int? Variability
		{
			get{
				return variability;
			}
			set{
				this.variability = value;
			}
		}
	}
}
