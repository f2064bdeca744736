/*
 * Holds up to three ActivityStatusSwitch objects in fast, internal and external slots. Each slot
 * is paired with a LONG_TYPE mask field through the MaskOf and IClassEncoder Mask strings.
 * getActivityStatusSwitch and setActivityStatusSwitch map the type codes 1, 2 and 3 to those
 * slots. The slot setters stamp the matching code onto the stored switch, so a switch set through
 * them carries its slot's code. attach places this object in the report's ActivityStatusReport,
 * creating that container first when it is absent.
 */
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.status
{
	public class ActivityStatusSwitches : IAttachStatusReport
	{
		public const int SWITCH_TYPE_FAST = 1;
		public const int SWITCH_TYPE_INTERNAL = 2;
		public const int SWITCH_TYPE_EXTERNAL = 3;

		[IEncoder(Order = 1, MaskOf = "fastSwitchStatus", DeviceType = IDeviceType.LONG_TYPE)]
		private Nullable<int> fastSwitchStatusMask = null;
		[IEncoder(Order = 2)]
		[IClassEncoder(Mask = "fastSwitchStatusMask")]
		private ActivityStatusSwitch fastSwitchStatus = null;
		[IEncoder(Order = 3, MaskOf = "intSwitchStatus", DeviceType = IDeviceType.LONG_TYPE)]
		private Nullable<int> intSwitchStatusMask = null;
		[IEncoder(Order = 4)]
		[IClassEncoder(Mask = "intSwitchStatusMask")]
		private ActivityStatusSwitch intSwitchStatus = null;
		/// <summary>
		/// extSwitchMask does not follow the naming of the other masks. The MaskOf string here and
		/// the Mask string below both use the actual field names, so the pair still matches.
		/// </summary>
		[IEncoder(Order = 5, MaskOf = "extSwitchStatus", DeviceType = IDeviceType.LONG_TYPE)]
		private Nullable<int> extSwitchMask = null;
		[IClassEncoder(Mask = "extSwitchMask")]
		[IEncoder(Order = 6)]
		private ActivityStatusSwitch extSwitchStatus = null;
		[IEncoder(Exclude = true)]
		private Nullable<int> statusReportID = null;

		public virtual Nullable<int> FastSwitchStatusMask {
			get { return fastSwitchStatusMask; }
			set { this.fastSwitchStatusMask = value; }
		}
		
		public virtual ActivityStatusSwitch FastSwitchStatus {
			get { return fastSwitchStatus; }
			// The value must not be null, because the setter writes its SwitchType and a null
			// value throws NullReferenceException. The same holds for the other two slot setters.
			set { 
				this.fastSwitchStatus = value;
				this.fastSwitchStatus.SwitchType = SWITCH_TYPE_FAST;
			}
		}

		public virtual Nullable<int> IntSwitchStatusMask {
			get { return intSwitchStatusMask; }
			set { this.intSwitchStatusMask = value; }
		}
		
		public virtual ActivityStatusSwitch IntSwitchStatus {
			get { return intSwitchStatus; }
			set { 
				this.intSwitchStatus = value;
				this.intSwitchStatus.SwitchType = SWITCH_TYPE_INTERNAL;
			}
		}

		public virtual Nullable<int> ExtSwitchMask {
			get { return extSwitchMask; }
			set { this.extSwitchMask = value; }
		}
		
		public virtual ActivityStatusSwitch ExtSwitchStatus {
			get { return extSwitchStatus; }
			set {
				this.extSwitchStatus = value;
				this.extSwitchStatus.SwitchType = SWITCH_TYPE_EXTERNAL;
			}
		}

		public virtual Nullable<int> StatusReportID {
			get { return statusReportID; }
			set { this.statusReportID = value; }
		}
		public virtual void attach(StatusReport report) {
			if (report.ActivityStatusReport == null) {
				report.ActivityStatusReport = new ActivityStatusReport();
			}
			report.ActivityStatusReport.ActivityStatusSwitches = this;
		}

		/// <summary>
		/// Returns null for a null type, for any code other than 1 to 3, or when the chosen slot is
		/// empty.
		/// </summary>
		public virtual ActivityStatusSwitch getActivityStatusSwitch(Nullable<int> type) {
			if (type == null) {
				return null;
			}
			ActivityStatusSwitch res = null;
			switch (type) {
				case SWITCH_TYPE_FAST:
					res = fastSwitchStatus;
					break;
				case SWITCH_TYPE_INTERNAL:
					res = intSwitchStatus;
					break;
				case SWITCH_TYPE_EXTERNAL:
					res = extSwitchStatus;
					break;
			}
			return res;
		}

		/// <summary>
		/// Goes through the properties so the stored switch has its SwitchType restamped. For
		/// example, type 2 sets IntSwitchStatus and gives that switch SwitchType 2. A null type or
		/// an unknown code changes nothing.
		/// </summary>
		public virtual void setActivityStatusSwitch(Nullable<int> type, ActivityStatusSwitch status) {
			if (type == null) {
				return;
			}
			switch (type) {
				case SWITCH_TYPE_FAST:
					this.FastSwitchStatus = status;
					break;
				case SWITCH_TYPE_INTERNAL:
					this.IntSwitchStatus = status;
					break;
				case SWITCH_TYPE_EXTERNAL:
					this.ExtSwitchStatus = status;
					break;
			}
		}
	}
}
