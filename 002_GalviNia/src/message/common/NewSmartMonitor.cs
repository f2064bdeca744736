/*
 * Pairs a device time with a GPS monitor object and its mask. The mask (Order 2) names
 * gpsStatusMonitor through MaskOf, and the monitor (Order 3) names gpsStatusMonitorMask through
 * Mask, so both strings must keep matching the field names.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;
using System;
namespace GalviNia.message.common
{

	public class NewSmartMonitor
	{
	
		
		[IEncoder(Order = 1, DeviceType = IDeviceType.TIMESERIAL_TYPE)]
		private DateTime? deviceTime = null;
		
		public virtual DateTime? DeviceTime
		{
			get{
				return deviceTime;
			}
			set{
				this.deviceTime = value;
			}
		}




		[IEncoder(Order = 2, MaskOf = "gpsStatusMonitor", DeviceType = IDeviceType.LONG_TYPE)]
		private int? gpsStatusMonitorMask = null;
		
		


		[IEncoder(Order = 3, DeviceType = IDeviceType.LONG_TYPE), IClassEncoder(Mask = "gpsStatusMonitorMask")]
		private GpsSmartMonitor gpsStatusMonitor = null;
		
		public virtual GpsSmartMonitor GpsStatusMonitor
		{
			get{
				return gpsStatusMonitor;
			}
			set{
				this.gpsStatusMonitor = value;
			}
		}

		public virtual int? GpsStatusMonitorMask
		{
			get{
				return gpsStatusMonitorMask;
			}
			set{
				this.gpsStatusMonitorMask = value;
			}
		}
	}
}
