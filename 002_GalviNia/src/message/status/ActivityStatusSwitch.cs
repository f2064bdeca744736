/*
 * Holds the counters of one switch as six nullable fields with IEncoder Order 1 to 6. It also
 * holds two excluded fields, statusReportID and switchType. switchType decides which of the three
 * slots in ActivityStatusSwitches the object fills when attach runs, and the slot setters write
 * that code back into it.
 */
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.status
{
	public class ActivityStatusSwitch : IAttachStatusReport
	{
		[IEncoder(Order = 1, DeviceType = IDeviceType.UINT_TYPE)]
		private Nullable<int> flags = null;
		[IEncoder(Order = 2, DeviceType = IDeviceType.LONG_TYPE)]
		private Nullable<int> lastUseLength = null;
		[IEncoder(Order = 3, DeviceType = IDeviceType.LONG_TYPE)]
		private Nullable<int> openCounter = null;
		[IEncoder(Order = 4, DeviceType = IDeviceType.LONG_TYPE)]
		private Nullable<int> closeCounter = null;
		[IEncoder(Order = 5, DeviceType = IDeviceType.LONG_TYPE)]
		private Nullable<int> maxOpenPeriodLength = null;
		[IEncoder(Order = 6, DeviceType = IDeviceType.LONG_TYPE)]
		private Nullable<int> maxClosePeriodLength = null;
		[IEncoder(Exclude = true)]
		private Nullable<int> statusReportID = null;
		/// <summary>
		/// switchType has no initializer, but as a Nullable&lt;int&gt; it still starts null. It
		/// takes the codes 1, 2 and 3 from the ActivityStatusSwitches constants.
		/// </summary>
		[IEncoder(Exclude = true)]
		private Nullable<int> switchType;

		public virtual Nullable<int> SwitchType {
			get { return switchType; }
			set { this.switchType = value; }
		}

		public virtual Nullable<int> Flags {
			get { return flags; }
			set { this.flags = value; }
		}

		public virtual Nullable<int> LastUseLength {
			get { return lastUseLength; }
			set { this.lastUseLength = value; }
		}

		public virtual Nullable<int> OpenCounter {
			get { return openCounter; }
			set { this.openCounter = value; }
		}

		public virtual Nullable<int> CloseCounter {
			get { return closeCounter; }
			set { this.closeCounter = value; }
		}

		public virtual Nullable<int> MaxOpenPeriodLength {
			get { return maxOpenPeriodLength; }
			set { this.maxOpenPeriodLength = value; }
		}

		public virtual Nullable<int> MaxClosePeriodLength {
			get { return maxClosePeriodLength; }
			set { this.maxClosePeriodLength = value; }
		}

		public virtual Nullable<int> StatusReportID {
			get { return statusReportID; }
			set { this.statusReportID = value; }
		}
		/// <summary>
		/// Builds the ActivityStatusReport and ActivityStatusSwitches containers on demand, then
		/// hands this object over by type. If switchType is null or outside 1 to 3, the containers
		/// are still created but no slot changes.
		/// </summary>
		public virtual void attach(StatusReport report) {
			if (report.ActivityStatusReport == null) {
				report.ActivityStatusReport = new ActivityStatusReport();
			}
			if (report.ActivityStatusReport.ActivityStatusSwitches == null) {
				report.ActivityStatusReport.ActivityStatusSwitches = new ActivityStatusSwitches();
			}
			report.ActivityStatusReport.ActivityStatusSwitches.setActivityStatusSwitch(switchType, this);
		}
	}
}
