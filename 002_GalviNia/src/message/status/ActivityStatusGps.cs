/*
 * Carries one GPS activity snapshot as nineteen nullable fields. Eighteen are tagged by IEncoder
 * with Order 1 to 18, and statusReportID is marked Exclude. Each field starts null and is read and
 * written only through a matching virtual property that does no checks. attach hangs the object on
 * a StatusReport under its ActivityStatusReport, creating that container first when it is absent.
 * GPS data can therefore be attached before or after power or switch data, and attaching again
 * replaces the earlier GPS object on that report.
 */
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.status
{
	public class ActivityStatusGps :IAttachStatusReport
	{
		/// <summary>
		/// Orders 1 to 18 follow the field declaration order with no gaps. All fields use
		/// ULONG_TYPE except gpsTime, which uses DATETIME_TYPE, and statusMask, which uses
		/// LONG_TYPE.
		/// </summary>
		[IEncoder(Order = 1, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> handledNmeaPacketCounter = null;
		[IEncoder(Order = 2, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> invalidNmeaPacketCounter = null;
		[IEncoder(Order = 3, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> handledNmeaZdaPacketCounter = null;
		[IEncoder(Order = 4, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> handledNmeaGgaPacketCounter = null;
		[IEncoder(Order = 5, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> lastNmeaZdaPacketTicks = null;
		[IEncoder(Order = 6, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> lastNmeaGgaPacketTicks = null;
		[IEncoder(Order = 7, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> gpsTimeSyncCounter = null;
		/// <summary>
		/// gpsTime is the only DateTime field, which is why it alone carries DATETIME_TYPE.
		/// </summary>
		[IEncoder(Order = 8, DeviceType = IDeviceType.DATETIME_TYPE)]
		private Nullable<DateTime> gpsTime = null;
		[IEncoder(Order = 9, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> ppsCounter = null;
		[IEncoder(Order = 10, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> lastValidPpsPulseTicks = null;
		[IEncoder(Order = 11, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> lastPpsPulseTicks = null;
		[IEncoder(Order = 12, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> lastFixTicks = null;
		[IEncoder(Order = 13, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> lastFixLength = null;
		[IEncoder(Order = 14, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> moduleRestartCounter = null;
		[IEncoder(Order = 15, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> ppsLossCounter = null;
		[IEncoder(Order = 16, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> nonPpsSwitchCycleCounter = null;
		[IEncoder(Order = 17, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> nonPpsMeasureCycleCounter = null;
		/// <summary>
		/// statusMask is the only field here tagged with the signed LONG_TYPE.
		/// </summary>
		[IEncoder(Order = 18, DeviceType = IDeviceType.LONG_TYPE)]
		private Nullable<int> statusMask = null;
		/// <summary>
		/// Exclude = true keeps statusReportID out of the ordered IEncoder fields, so it has no
		/// Order number.
		/// </summary>
		[IEncoder(Exclude = true)]
		private Nullable<int> statusReportID = null;

		public virtual Nullable<int> HandledNmeaPacketCounter {
			get { return handledNmeaPacketCounter; }
			set { this.handledNmeaPacketCounter = value; }
		}
		public virtual Nullable<int> InvalidNmeaPacketCounter {
			get { return invalidNmeaPacketCounter; }
			set { this.invalidNmeaPacketCounter = value; }
		}
		public virtual Nullable<int> HandledNmeaZdaPacketCounter {
			get { return handledNmeaZdaPacketCounter; }
			set { this.handledNmeaZdaPacketCounter = value; }
		}
		public virtual Nullable<int> HandledNmeaGgaPacketCounter {
			get { return handledNmeaGgaPacketCounter; }
			set { this.handledNmeaGgaPacketCounter = value; }
		}
		public virtual Nullable<int> LastNmeaZdaPacketTicks {
			get { return lastNmeaZdaPacketTicks; }
			set { this.lastNmeaZdaPacketTicks = value; }
		}
		public virtual Nullable<int> LastNmeaGgaPacketTicks {
			get { return lastNmeaGgaPacketTicks; }
			set { this.lastNmeaGgaPacketTicks = value; }
		}
		public virtual Nullable<int> GpsTimeSyncCounter {
			get { return gpsTimeSyncCounter; }
			set { this.gpsTimeSyncCounter = value; }
		}
		public virtual Nullable<DateTime> GpsTime {
			get { return gpsTime; }
			set { this.gpsTime = value; }
		}
		public virtual Nullable<int> PpsCounter {
			get { return ppsCounter; }
			set { this.ppsCounter = value; }
		}
		public virtual Nullable<int> LastValidPpsPulseTicks {
			get { return lastValidPpsPulseTicks; }
			set { this.lastValidPpsPulseTicks = value; }
		}
		public virtual Nullable<int> LastPpsPulseTicks {
			get { return lastPpsPulseTicks; }
			set { this.lastPpsPulseTicks = value; }
		}
		public virtual Nullable<int> LastFixTicks {
			get { return lastFixTicks; }
			set { this.lastFixTicks = value; }
		}
		public virtual Nullable<int> LastFixLength {
			get { return lastFixLength; }
			set { this.lastFixLength = value; }
		}
		public virtual Nullable<int> ModuleRestartCounter {
			get { return moduleRestartCounter; }
			set { this.moduleRestartCounter = value; }
		}
		public virtual Nullable<int> PpsLossCounter {
			get { return ppsLossCounter; }
			set { this.ppsLossCounter = value; }
		}
		public virtual Nullable<int> NonPpsSwitchCycleCounter {
			get { return nonPpsSwitchCycleCounter; }
			set { this.nonPpsSwitchCycleCounter = value; }
		}
		public virtual Nullable<int> NonPpsMeasureCycleCounter {
			get { return nonPpsMeasureCycleCounter; }
			set { this.nonPpsMeasureCycleCounter = value; }
		}
		public virtual Nullable<int> StatusMask {
			get { return statusMask; }
			set { this.statusMask = value; }
		}
		public virtual Nullable<int> StatusReportID {
			get { return statusReportID; }
			set { this.statusReportID = value; }
		}

		/// <summary>
		/// Creates report.ActivityStatusReport lazily, so whichever activity part attaches first
		/// builds the container and later parts reuse it. A null report throws
		/// NullReferenceException on the first access.
		/// </summary>
		public virtual void attach(StatusReport report) {
			if (report.ActivityStatusReport == null) {
				report.ActivityStatusReport = new ActivityStatusReport();
			}
			// This assignment overwrites any ActivityStatusGps already held by the same container.
			report.ActivityStatusReport.ActivityStatusGps = this;
		}
	}
}
