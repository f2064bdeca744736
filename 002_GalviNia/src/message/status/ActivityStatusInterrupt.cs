/*
 * Holds interrupt and sleep counters as eighteen nullable fields, each tagged by IEncoder with
 * ULONG_TYPE and Order 1 to 18, plus an excluded statusReportID. Values go in and out through
 * virtual properties. The four digital-input counters can also be written through
 * setdI1InterruptCount to setdI4InterruptCount, which set the same fields. Unlike the GPS, power
 * and switch parts, attach puts this object directly on the StatusReport rather than under
 * ActivityStatusReport, so it neither needs nor creates that container.
 */
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.status
{
	public class ActivityStatusInterrupt : IAttachStatusReport
	{

		[IEncoder(Order = 1, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> sleepEnterCount = null;
		[IEncoder(Order = 2, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> sleepBreakCount = null;
		[IEncoder(Order = 3, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> sleepLeaveCount = null;
		[IEncoder(Order = 4, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> adcInterruptCount = null;
		[IEncoder(Order = 5, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> adcInterruptWakeCount = null;
		[IEncoder(Order = 6, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> buttonInterruptCount = null;
		[IEncoder(Order = 7, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> buttonInterruptWakeCount = null;
		[IEncoder(Order = 8, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> powerInterruptCount = null;
		[IEncoder(Order = 9, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> powerInterruptWakeCount = null;
		/// <summary>
		/// In this pair the wake count has Order 10 and the plain count has 11. That is the reverse
		/// of the adc, button and power pairs, where the plain count comes first, so keep these
		/// numbers as they are when editing the pairs.
		/// </summary>
		[IEncoder(Order = 10, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> comInterruptWakeCount = null;
		[IEncoder(Order = 11, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> comInterruptCount = null;
		[IEncoder(Order = 12, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> chngNotificationIntCnt = null;
		[IEncoder(Order = 13, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> modemComInterruptCount = null;
		[IEncoder(Order = 14, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> miwiInterruptCount = null;
		[IEncoder(Order = 15, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> digitalInput1InterruptCount = null;
		[IEncoder(Order = 16, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> digitalInput2InterruptCount = null;
		[IEncoder(Order = 17, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> digitalInput3InterruptCount = null;
		[IEncoder(Order = 18, DeviceType = IDeviceType.ULONG_TYPE)]
		private Nullable<int> digitalInput4InterruptCount = null;
		/// <summary>
		/// Exclude = true leaves statusReportID outside the ordered counters, so it has no Order
		/// number.
		/// </summary>
		[IEncoder(Exclude = true)]
		private Nullable<int> statusReportID = null;

		public virtual Nullable<int> SleepEnterCount {
			get { return sleepEnterCount; }
			set { this.sleepEnterCount = value; }
		}
		public virtual Nullable<int> SleepBreakCount {
			get { return sleepBreakCount; }
			set { this.sleepBreakCount = value; }
		}

		public virtual Nullable<int> SleepLeaveCount {
			get { return sleepLeaveCount; }
			set { this.sleepLeaveCount = value; }
		}

		public virtual Nullable<int> AdcInterruptCount {
			get { return adcInterruptCount; }
			set { this.adcInterruptCount = value; }
		}

		public virtual Nullable<int> AdcInterruptWakeCount {
			get { return adcInterruptWakeCount; }
			set { this.adcInterruptWakeCount = value; }
		}

		public virtual Nullable<int> ButtonInterruptCount {
			get { return buttonInterruptCount; }
			set { this.buttonInterruptCount = value; }
		}

		public virtual Nullable<int> ButtonInterruptWakeCount {
			get { return buttonInterruptWakeCount; }
			set { this.buttonInterruptWakeCount = value; }
		}

		public virtual Nullable<int> PowerInterruptCount {
			get { return powerInterruptCount; }
			set { this.powerInterruptCount = value; }
		}

		public virtual Nullable<int> PowerInterruptWakeCount {
			get { return powerInterruptWakeCount; }
			set { this.powerInterruptWakeCount = value; }
		}

		public virtual Nullable<int> ComInterruptWakeCount {
			get { return comInterruptWakeCount; }
			set { this.comInterruptWakeCount = value; }
		}

		public virtual Nullable<int> ComInterruptCount {
			get { return comInterruptCount; }
			set { this.comInterruptCount = value; }
		}

		public virtual Nullable<int> ChngNotificationIntCnt {
			get { return chngNotificationIntCnt; }
			set { this.chngNotificationIntCnt = value; }
		}

		public virtual Nullable<int> ModemComInterruptCount {
			get { return modemComInterruptCount; }
			set { this.modemComInterruptCount = value; }
		}

		public virtual Nullable<int> MiwiInterruptCount {
			get { return miwiInterruptCount; }
			set { this.miwiInterruptCount = value; }
		}

		public virtual Nullable<int> DigitalInput1InterruptCount {
			get { return digitalInput1InterruptCount; }
			set { this.digitalInput1InterruptCount = value; }
		}

		public virtual Nullable<int> DigitalInput2InterruptCount {
			get { return digitalInput2InterruptCount; }
			set { this.digitalInput2InterruptCount = value; }
		}

		public virtual Nullable<int> DigitalInput3InterruptCount {
			get { return digitalInput3InterruptCount; }
			set { this.digitalInput3InterruptCount = value; }
		}

		public virtual Nullable<int> DigitalInput4InterruptCount {
			get { return digitalInput4InterruptCount; }
			set { this.digitalInput4InterruptCount = value; }
		}

		/// <summary>
		/// StatusReportID and attach are the only members here that are not virtual, so a subclass
		/// cannot override them.
		/// </summary>
		public Nullable<int> StatusReportID {
			get { return statusReportID; }
			set { this.statusReportID = value; }
		}
		/// <summary>
		/// Sets report.ActivityStatusInterrupt directly and replaces any earlier interrupt part.
		/// report.ActivityStatusReport is neither read nor created.
		/// </summary>
		public void attach(StatusReport report) {
			report.ActivityStatusInterrupt = this;
		}

		/// <summary>
		/// This method and the other three setdI methods write the same field as the matching
		/// DigitalInputNInterruptCount setter. Passing null returns the count to its initial null.
		/// </summary>
		public virtual void setdI1InterruptCount(Nullable<int> dI1InterruptCount) {
			digitalInput1InterruptCount = dI1InterruptCount;
		}

		public virtual void setdI2InterruptCount(Nullable<int> dI2InterruptCount) {
			digitalInput2InterruptCount = dI2InterruptCount;
		}

		public virtual void setdI3InterruptCount(Nullable<int> dI3InterruptCount) {
			digitalInput3InterruptCount = dI3InterruptCount;
		}

		public virtual void setdI4InterruptCount(Nullable<int> dI4InterruptCount) {
			digitalInput4InterruptCount = dI4InterruptCount;
		}
	}
}
