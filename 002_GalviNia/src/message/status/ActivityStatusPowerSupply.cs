/*
 * Holds three nullable communication counters, commRequest, commErrors and activityMask, as
 * ULONG_TYPE fields with IEncoder Order 1 to 3. It also holds an excluded statusReportID, and all
 * four are exposed through virtual properties. attach makes sure the report has an
 * ActivityStatusReport, creating one when it is null.
 */
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.status
{
	public class ActivityStatusPowerSupply : IAttachStatusReport
	{
		[IEncoder(Order = 1, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> commRequest = null;
		[IEncoder(Order = 2, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> commErrors = null;
		[IEncoder(Order = 3, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> activityMask = null;
		[IEncoder(Exclude = true)]
		private Nullable<int> statusReportID = null;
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
		/// An ActivityStatusReport that already exists on the report is left unchanged.
		/// </summary>
		public virtual void attach(StatusReport report) {
			if (report.ActivityStatusReport == null) {
				report.ActivityStatusReport = new ActivityStatusReport();
			}
		}
	}
}
