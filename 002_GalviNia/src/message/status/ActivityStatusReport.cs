/*
 * Groups the power, switch and GPS activity parts of a status report. Each part is paired with a
 * nullable long mask field tagged LONGLONG_TYPE. The pairs are linked by strings: MaskOf on each
 * mask names its part field, and IClassEncoder Mask on each part names its mask field. Renaming
 * any of these fields therefore means editing both strings. attach sets this object as
 * report.ActivityStatusReport, replacing any container that the parts' own attach methods created
 * earlier.
 */
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.status
{
	public class ActivityStatusReport : IAttachStatusReport
	{
		/// <summary>
		/// Each mask takes an odd Order and its part the next even one: power uses 1 and 2,
		/// switches 3 and 4, and GPS 5 and 6.
		/// </summary>
		[IEncoder(Order = 1, MaskOf = "activityStatusPower", DeviceType = IDeviceType.LONGLONG_TYPE)]
		private Nullable<long> activityStatusPowerMask = null;
		[IEncoder(Order = 2)]
		[IClassEncoder(Mask = "activityStatusPowerMask")]
		private ActivityStatusPower activityStatusPower = null;
		[IEncoder(Order = 3, MaskOf = "activityStatusSwitches", Exclude = false, DeviceType = IDeviceType.LONGLONG_TYPE)]
		private Nullable<long> activityStatusSwitchesMask = null;
		[IEncoder(Order = 4, Exclude = false)]
		[IClassEncoder(Mask = "activityStatusSwitchesMask")]
		private ActivityStatusSwitches activityStatusSwitches = null;
		[IEncoder(Order = 5, MaskOf = "activityStatusGps", Exclude = false, DeviceType = IDeviceType.LONGLONG_TYPE)]
		private Nullable<long> activityStatusGpsMask = null;
		[IEncoder(Order = 6, Exclude = false)]
		[IClassEncoder(Mask = "activityStatusGpsMask")]
		private ActivityStatusGps activityStatusGps = null;
		[IEncoder(Exclude = true)]
		private Nullable<int> statusReportID = null;
		public virtual Nullable<long> ActivityStatusPowerMask {
			get { return activityStatusPowerMask; }
			set { this.activityStatusPowerMask = value; }
		}
		
		public virtual ActivityStatusPower ActivityStatusPower {
			get { return activityStatusPower; }
			set { this.activityStatusPower = value; }
		}

		public virtual Nullable<long> ActivityStatusSwitchesMask {
			get { return activityStatusSwitchesMask; }
			set { this.activityStatusSwitchesMask = value; }
		}
		
		public virtual ActivityStatusSwitches ActivityStatusSwitches {
			get { return activityStatusSwitches; }
			set { this.activityStatusSwitches = value; }
		}

		public virtual Nullable<long> ActivityStatusGpsMask {
			get { return activityStatusGpsMask; }
			set { this.activityStatusGpsMask = value; }
		}
		
		public virtual ActivityStatusGps ActivityStatusGps {
			get { return activityStatusGps; }
			set { this.activityStatusGps = value; }
		}

		public virtual Nullable<int> StatusReportID {
			get { return statusReportID; }
			set { this.statusReportID = value; }
		}
		/// <summary>
		/// Parts already held by this object stay in place. Parts attached to the replaced
		/// container are not carried over.
		/// </summary>
		public virtual void attach(StatusReport report) {
			report.ActivityStatusReport = this;
		}
	}
}
