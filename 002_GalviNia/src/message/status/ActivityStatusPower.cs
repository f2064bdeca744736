/*
 * Holds power-side SMS and communication counters as eleven nullable fields with IEncoder Order 1
 * to 11, plus an excluded statusReportID. Orders 7 to 11 also carry IEncoderP with Exclude = true,
 * while Orders 1 to 6 carry no IEncoderP attribute. Values pass through plain virtual properties.
 * attach places the object under the report's ActivityStatusReport, creating that container when
 * it is absent.
 */
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.status
{
	public class ActivityStatusPower :IAttachStatusReport
	{
		/// <summary>
		/// Orders 1 to 6 are UINT_TYPE, 7 to 9 switch to ULONG_TYPE, and 10 to 11 go back to
		/// UINT_TYPE.
		/// </summary>
		[IEncoder(Order = 1, DeviceType = IDeviceType.UINT_TYPE)]
		private Nullable<int> powerSmsSent = null;
		[IEncoder(Order = 2, DeviceType = IDeviceType.UINT_TYPE)]
		private Nullable<int> powerSmsRaised = null;
		[IEncoder(Order = 3, DeviceType = IDeviceType.UINT_TYPE)]
		private Nullable<int> powerSmsFailed = null;
		[IEncoder(Order = 4, DeviceType = IDeviceType.UINT_TYPE)]
		private Nullable<int> powerSmsDelayed = null;
		[IEncoder(Order = 5, DeviceType = IDeviceType.UINT_TYPE)]
		private Nullable<int> powerSmsCanceled = null;
		[IEncoder(Order = 6, DeviceType = IDeviceType.UINT_TYPE)]
		private Nullable<int> powerSmsDiscarded = null;
		/// <summary>
		/// Fields 7 to 11 carry both attributes. IEncoder keeps them in the Order sequence, while
		/// IEncoderP marks them Exclude.
		/// </summary>
		[IEncoder(Order = 7, DeviceType = IDeviceType.ULONG_TYPE)]
		[IEncoderP(Exclude=true)]
		private Nullable<int> commRequest = null;
		[IEncoder(Order = 8, DeviceType = IDeviceType.ULONG_TYPE)]
		[IEncoderP(Exclude=true)]
		private Nullable<int> commErrors = null;
		[IEncoder(Order = 9, DeviceType = IDeviceType.ULONG_TYPE)]
		[IEncoderP(Exclude=true)]
		private Nullable<int> activityMask = null;
		[IEncoder(Order = 10, DeviceType = IDeviceType.UINT_TYPE)]
		[IEncoderP(Exclude=true)]
		private Nullable<int> powerRestartCounter = null;
		[IEncoder(Order = 11, DeviceType = IDeviceType.UINT_TYPE)]
		[IEncoderP(Exclude=true)]
		private Nullable<int> timeoutsErrors = null;
		[IEncoder(Exclude = true)]
		private Nullable<int> statusReportID = null;

		public virtual Nullable<int> PowerSmsSent
		{
			get
			{
				return powerSmsSent;
			}
			set
			{
				this.powerSmsSent = value;
			}
		}

		public virtual Nullable<int> PowerSmsRaised
		{
			get
			{
				return powerSmsRaised;
			}
			set
			{
				this.powerSmsRaised = value;
			}
		}

		public virtual Nullable<int> PowerSmsFailed
		{
			get
			{
				return powerSmsFailed;
			}
			set
			{
				this.powerSmsFailed = value;
			}
		}

		public virtual Nullable<int> PowerSmsDelayed
		{
			get
			{
				return powerSmsDelayed;
			}
			set
			{
				this.powerSmsDelayed = value;
			}
		}

		public virtual Nullable<int> PowerSmsCanceled
		{
			get
			{
				return powerSmsCanceled;
			}
			set
			{
				this.powerSmsCanceled = value;
			}
		}

		public virtual Nullable<int> PowerSmsDiscarded
		{
			get
			{
				return powerSmsDiscarded;
			}
			set
			{
				this.powerSmsDiscarded = value;
			}
		}

		/// <summary>
		/// ActivityMask, CommErrors and CommRequest are declared in the reverse of their field
		/// order. The Order numbers sit on the fields, so moving these properties leaves the
		/// numbering unchanged.
		/// </summary>
		public virtual Nullable<int> ActivityMask
		{
			get
			{
				return activityMask;
			}
			set
			{
				this.activityMask = value;
			}
		}

		public virtual Nullable<int> CommErrors
		{
			get
			{
				return commErrors;
			}
			set
			{
				this.commErrors = value;
			}
		}

		public virtual Nullable<int> CommRequest
		{
			get
			{
				return commRequest;
			}
			set
			{
				this.commRequest = value;
			}
		}

		public virtual Nullable<int> PowerRestartCounter
		{
			get
			{
				return powerRestartCounter;
			}
			set
			{
				this.powerRestartCounter = value;
			}
		}

		public virtual Nullable<int> TimeoutsErrors
		{
			get
			{
				return timeoutsErrors;
			}
			set
			{
				this.timeoutsErrors = value;
			}
		}

		public virtual Nullable<int> StatusReportID
		{
			get
			{
				return statusReportID;
			}
			set
			{
				this.statusReportID = value;
			}
		}

		/// <summary>
		/// Creates report.ActivityStatusReport lazily so power data can attach before any other
		/// part. It then overwrites any earlier power part held there.
		/// </summary>
		public virtual void attach(StatusReport report) {
			if (report.ActivityStatusReport == null) {
				report.ActivityStatusReport = new ActivityStatusReport();
			}
			report.ActivityStatusReport.ActivityStatusPower = this;
		}
	}
}
