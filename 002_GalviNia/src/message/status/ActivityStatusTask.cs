/*
 * Holds nullable activity statistics for a status report: wake and busy period starts, lengths and
 * times for the system and for each named task, frame handling counts and times, sampler range
 * change counts, sample counts and an idle time. Each encoded field carries an IEncoder annotation
 * with an Order and a DeviceType. The Order values run from 1 to 46 with no gap and no repeat, so
 * a new encoded field would take 47 to keep that pattern. Full-named properties read and write the
 * fields, and a second group of abbreviated properties only writes some of the same fields. attach
 * then hands the instance to a StatusReport, while StatusReportID stays outside the encoded set.
 */
using GalviNia.encode.annotation;
using System;

namespace GalviNia.message.status
{
    /// <summary>
    /// Fulfils IAttachStatusReport through attach. No constructor is declared, so a new instance
    /// starts with every field null until a property setter fills it.
    /// </summary>
    public class ActivityStatusTask : IAttachStatusReport
    {
        /// <summary>
        /// Orders 1 to 14 are start and length pairs: first the system wake period and busy period,
        /// then one wake period per task. Each is marked SHORT but held as int?, so null can stand
        /// for a value that was never set.
        /// </summary>
        [IEncoder(Order = 1, DeviceType = DeviceType.SHORT)]
        private int? systemMaxWakePeriodStart;

        [IEncoder(Order = 2, DeviceType = DeviceType.SHORT)]
        private int? systemMaxWakePeriodLength;

        [IEncoder(Order = 3, DeviceType = DeviceType.SHORT)]
        private int? systemMaxBusyPeriodStart;

        [IEncoder(Order = 4, DeviceType = DeviceType.SHORT)]
        private int? systemMaxBusyPeriodLength;

        [IEncoder(Order = 5, DeviceType = DeviceType.SHORT)]
        private int? measureTaskMaxWakePeriodStart;

        [IEncoder(Order = 6, DeviceType = DeviceType.SHORT)]
        private int? measureTaskMaxWakePeriodLength;

        [IEncoder(Order = 7, DeviceType = DeviceType.SHORT)]
        private int? commandTaskMaxWakePeriodStart;

        [IEncoder(Order = 8, DeviceType = DeviceType.SHORT)]
        private int? commandTaskMaxWakePeriodLength;

        [IEncoder(Order = 9, DeviceType = DeviceType.SHORT)]
        private int? modemTaskMaxWakePeriodStart;

        [IEncoder(Order = 10, DeviceType = DeviceType.SHORT)]
        private int? modemTaskMaxWakePeriodLength;

        [IEncoder(Order = 11, DeviceType = DeviceType.SHORT)]
        private int? miwiTaskMaxWakePeriodStart;

        [IEncoder(Order = 12, DeviceType = DeviceType.SHORT)]
        private int? miwiTaskMaxWakePeriodLength;

        /// <summary>
        /// The manager task pair closes the start and length run at Orders 13 and 14. The system
        /// has both a wake pair and a busy pair, while each task has only a wake pair.
        /// </summary>
        [IEncoder(Order = 13, DeviceType = DeviceType.SHORT)]
        private int? managerTaskMaxWakePeriodStart;

        [IEncoder(Order = 14, DeviceType = DeviceType.SHORT)]
        private int? managerTaskMaxWakePeriodLength;

        /// <summary>
        /// Orders 15 to 28 pair a last-time value with a count, in this sequence: handled, ignored
        /// and invalid native frames, then the same three for custom frames, then discarded frames.
        /// The time values here are plain int?, not DateTime.
        /// </summary>
        [IEncoder(Order = 15, DeviceType = DeviceType.SHORT)]
        private int? lastHandledNativeFrameTime;

        /// <summary>
        /// Counts are nullable like the times, so a count of zero and a count never reported stay
        /// distinct: 0 versus null.
        /// </summary>
        [IEncoder(Order = 16, DeviceType = DeviceType.SHORT)]
        private int? handledNativeFrameCount;

        [IEncoder(Order = 17, DeviceType = DeviceType.SHORT)]
        private int? lastIgnoredNativeFrameTime;

        [IEncoder(Order = 18, DeviceType = DeviceType.SHORT)]
        private int? ignoredNativeFrameCount;

        [IEncoder(Order = 19, DeviceType = DeviceType.SHORT)]
        private int? lastInvalidNativeFrameTime;

        [IEncoder(Order = 20, DeviceType = DeviceType.SHORT)]
        private int? invalidNativeFrameCount;

        [IEncoder(Order = 21, DeviceType = DeviceType.SHORT)]
        private int? lastHandledCustomFrameTime;

        [IEncoder(Order = 22, DeviceType = DeviceType.SHORT)]
        private int? handledCustomFrameCount;

        [IEncoder(Order = 23, DeviceType = DeviceType.SHORT)]
        private int? lastIgnoredCustomFrameTime;

        [IEncoder(Order = 24, DeviceType = DeviceType.SHORT)]
        private int? ignoredCustomFrameCount;

        [IEncoder(Order = 25, DeviceType = DeviceType.SHORT)]
        private int? lastInvalidCustomFrameTime;

        [IEncoder(Order = 26, DeviceType = DeviceType.SHORT)]
        private int? invalidCustomFrameCount;

        [IEncoder(Order = 27, DeviceType = DeviceType.SHORT)]
        private int? lastDiscardedFrameTime;

        [IEncoder(Order = 28, DeviceType = DeviceType.SHORT)]
        private int? discardedFrameCount;

        /// <summary>
        /// Eight range change counters, sampler 0 to sampler 7 at Orders 29 to 36. There is one
        /// field per sampler rather than an array, so each counter keeps its own Order.
        /// </summary>
        [IEncoder(Order = 29, DeviceType = DeviceType.SHORT)]
        private int? sampler0RangeChangeCount;

        [IEncoder(Order = 30, DeviceType = DeviceType.SHORT)]
        private int? sampler1RangeChangeCount;

        [IEncoder(Order = 31, DeviceType = DeviceType.SHORT)]
        private int? sampler2RangeChangeCount;

        [IEncoder(Order = 32, DeviceType = DeviceType.SHORT)]
        private int? sampler3RangeChangeCount;

        [IEncoder(Order = 33, DeviceType = DeviceType.SHORT)]
        private int? sampler4RangeChangeCount;

        [IEncoder(Order = 34, DeviceType = DeviceType.SHORT)]
        private int? sampler5RangeChangeCount;

        [IEncoder(Order = 35, DeviceType = DeviceType.SHORT)]
        private int? sampler6RangeChangeCount;

        [IEncoder(Order = 36, DeviceType = DeviceType.SHORT)]
        private int? sampler7RangeChangeCount;

        /// <summary>
        /// Orders 37 and 38 close the run of integer counters before the DateTime block.
        /// </summary>
        [IEncoder(Order = 37, DeviceType = DeviceType.SHORT)]
        private int? commonSampleCount;

        [IEncoder(Order = 38, DeviceType = DeviceType.SHORT)]
        private int? intensiveSampleCount;

        /// <summary>
        /// Orders 39 to 45 switch to DATETIME_AT and hold one time for each period given as start
        /// and length above. They follow the same sequence: system wake, system busy, then the
        /// measure, command, modem, miwi and manager tasks.
        /// </summary>
        [IEncoder(Order = 39, DeviceType = DeviceType.DATETIME_AT)]
        private DateTime? systemMaxWakePeriodTime;

        [IEncoder(Order = 40, DeviceType = DeviceType.DATETIME_AT)]
        private DateTime? systemMaxBusyPeriodTime;

        [IEncoder(Order = 41, DeviceType = DeviceType.DATETIME_AT)]
        private DateTime? measureTaskMaxWakePeriodTime;

        [IEncoder(Order = 42, DeviceType = DeviceType.DATETIME_AT)]
        private DateTime? commandTaskMaxWakePeriodTime;

        [IEncoder(Order = 43, DeviceType = DeviceType.DATETIME_AT)]
        private DateTime? modemTaskMaxWakePeriodTime;

        [IEncoder(Order = 44, DeviceType = DeviceType.DATETIME_AT)]
        private DateTime? miwiTaskMaxWakePeriodTime;

        [IEncoder(Order = 45, DeviceType = DeviceType.DATETIME_AT)]
        private DateTime? managerTaskMaxWakePeriodTime;

        /// <summary>
        /// The last encoded field, Order 46, is SHORT again. It is the only int? placed after the
        /// DateTime fields.
        /// </summary>
        [IEncoder(Order = 46, DeviceType = DeviceType.SHORT)]
        private int? gprsRxIdleTime;

        /// <summary>
        /// Each full-named property reads and writes its backing field directly, with no range
        /// check or conversion, so any int value or null is stored as given. The properties are
        /// virtual, so a subclass may override them.
        /// </summary>
        public virtual int? SystemMaxWakePeriodStart {
            get { return systemMaxWakePeriodStart; }
            set { systemMaxWakePeriodStart = value; }
        }

        public virtual int? SystemMaxWakePeriodLength {
            get { return systemMaxWakePeriodLength; }
            set { systemMaxWakePeriodLength = value; }
        }

        public virtual int? SystemMaxBusyPeriodStart {
            get { return systemMaxBusyPeriodStart; }
            set { systemMaxBusyPeriodStart = value; }
        }

        public virtual int? SystemMaxBusyPeriodLength {
            get { return systemMaxBusyPeriodLength; }
            set { systemMaxBusyPeriodLength = value; }
        }

        /// <summary>
        /// Task properties follow the field order, start then length, for the measure, command,
        /// modem, miwi and manager tasks.
        /// </summary>
        public virtual int? MeasureTaskMaxWakePeriodStart {
            get { return measureTaskMaxWakePeriodStart; }
            set { measureTaskMaxWakePeriodStart = value; }
        }

        public virtual int? MeasureTaskMaxWakePeriodLength {
            get { return measureTaskMaxWakePeriodLength; }
            set { measureTaskMaxWakePeriodLength = value; }
        }

        public virtual int? CommandTaskMaxWakePeriodStart {
            get { return commandTaskMaxWakePeriodStart; }
            set { commandTaskMaxWakePeriodStart = value; }
        }

        public virtual int? CommandTaskMaxWakePeriodLength {
            get { return commandTaskMaxWakePeriodLength; }
            set { commandTaskMaxWakePeriodLength = value; }
        }

        public virtual int? ModemTaskMaxWakePeriodStart {
            get { return modemTaskMaxWakePeriodStart; }
            set { modemTaskMaxWakePeriodStart = value; }
        }

        public virtual int? ModemTaskMaxWakePeriodLength {
            get { return modemTaskMaxWakePeriodLength; }
            set { modemTaskMaxWakePeriodLength = value; }
        }

        public virtual int? MiwiTaskMaxWakePeriodStart {
            get { return miwiTaskMaxWakePeriodStart; }
            set { miwiTaskMaxWakePeriodStart = value; }
        }

        public virtual int? MiwiTaskMaxWakePeriodLength {
            get { return miwiTaskMaxWakePeriodLength; }
            set { miwiTaskMaxWakePeriodLength = value; }
        }

        public virtual int? ManagerTaskMaxWakePeriodStart {
            get { return managerTaskMaxWakePeriodStart; }
            set { managerTaskMaxWakePeriodStart = value; }
        }

        public virtual int? ManagerTaskMaxWakePeriodLength {
            get { return managerTaskMaxWakePeriodLength; }
            set { managerTaskMaxWakePeriodLength = value; }
        }

        /// <summary>
        /// These properties expose the frame fields at Orders 15 to 28. A caller that updates a
        /// count and its time must set each one separately, since nothing here keeps them in step.
        /// </summary>
        public virtual int? LastHandledNativeFrameTime {
            get { return lastHandledNativeFrameTime; }
            set { lastHandledNativeFrameTime = value; }
        }

        public virtual int? HandledNativeFrameCount {
            get { return handledNativeFrameCount; }
            set { handledNativeFrameCount = value; }
        }

        public virtual int? LastIgnoredNativeFrameTime {
            get { return lastIgnoredNativeFrameTime; }
            set { lastIgnoredNativeFrameTime = value; }
        }

        public virtual int? IgnoredNativeFrameCount {
            get { return ignoredNativeFrameCount; }
            set { ignoredNativeFrameCount = value; }
        }

        public virtual int? LastInvalidNativeFrameTime {
            get { return lastInvalidNativeFrameTime; }
            set { lastInvalidNativeFrameTime = value; }
        }

        public virtual int? InvalidNativeFrameCount {
            get { return invalidNativeFrameCount; }
            set { invalidNativeFrameCount = value; }
        }

        public virtual int? LastHandledCustomFrameTime {
            get { return lastHandledCustomFrameTime; }
            set { lastHandledCustomFrameTime = value; }
        }

        public virtual int? HandledCustomFrameCount {
            get { return handledCustomFrameCount; }
            set { handledCustomFrameCount = value; }
        }

        public virtual int? LastIgnoredCustomFrameTime {
            get { return lastIgnoredCustomFrameTime; }
            set { lastIgnoredCustomFrameTime = value; }
        }

        public virtual int? IgnoredCustomFrameCount {
            get { return ignoredCustomFrameCount; }
            set { ignoredCustomFrameCount = value; }
        }

        public virtual int? LastInvalidCustomFrameTime {
            get { return lastInvalidCustomFrameTime; }
            set { lastInvalidCustomFrameTime = value; }
        }

        public virtual int? InvalidCustomFrameCount {
            get { return invalidCustomFrameCount; }
            set { invalidCustomFrameCount = value; }
        }

        public virtual int? LastDiscardedFrameTime {
            get { return lastDiscardedFrameTime; }
            set { lastDiscardedFrameTime = value; }
        }

        public virtual int? DiscardedFrameCount {
            get { return discardedFrameCount; }
            set { discardedFrameCount = value; }
        }

        /// <summary>
        /// Sampler properties 0 to 7 each map to one counter field. With no indexer, code that
        /// loops over samplers must name each property.
        /// </summary>
        public virtual int? Sampler0RangeChangeCount {
            get { return sampler0RangeChangeCount; }
            set { sampler0RangeChangeCount = value; }
        }

        public virtual int? Sampler1RangeChangeCount {
            get { return sampler1RangeChangeCount; }
            set { sampler1RangeChangeCount = value; }
        }

        public virtual int? Sampler2RangeChangeCount {
            get { return sampler2RangeChangeCount; }
            set { sampler2RangeChangeCount = value; }
        }

        public virtual int? Sampler3RangeChangeCount {
            get { return sampler3RangeChangeCount; }
            set { sampler3RangeChangeCount = value; }
        }

        public virtual int? Sampler4RangeChangeCount {
            get { return sampler4RangeChangeCount; }
            set { sampler4RangeChangeCount = value; }
        }

        public virtual int? Sampler5RangeChangeCount {
            get { return sampler5RangeChangeCount; }
            set { sampler5RangeChangeCount = value; }
        }

        public virtual int? Sampler6RangeChangeCount {
            get { return sampler6RangeChangeCount; }
            set { sampler6RangeChangeCount = value; }
        }

        public virtual int? Sampler7RangeChangeCount {
            get { return sampler7RangeChangeCount; }
            set { sampler7RangeChangeCount = value; }
        }

        public virtual int? CommonSampleCount {
            get { return commonSampleCount; }
            set { commonSampleCount = value; }
        }

        public virtual int? IntensiveSampleCount {
            get { return intensiveSampleCount; }
            set { intensiveSampleCount = value; }
        }

        /// <summary>
        /// The DateTime properties pass values through untouched, so any Kind or time zone handling
        /// rests with the caller.
        /// </summary>
        public virtual DateTime? SystemMaxWakePeriodTime {
            get { return systemMaxWakePeriodTime; }
            set { systemMaxWakePeriodTime = value; }
        }

        public virtual DateTime? SystemMaxBusyPeriodTime {
            get { return systemMaxBusyPeriodTime; }
            set { systemMaxBusyPeriodTime = value; }
        }

        public virtual DateTime? MeasureTaskMaxWakePeriodTime {
            get { return measureTaskMaxWakePeriodTime; }
            set { measureTaskMaxWakePeriodTime = value; }
        }

        public virtual DateTime? CommandTaskMaxWakePeriodTime {
            get { return commandTaskMaxWakePeriodTime; }
            set { commandTaskMaxWakePeriodTime = value; }
        }

        public virtual DateTime? ModemTaskMaxWakePeriodTime {
            get { return modemTaskMaxWakePeriodTime; }
            set { modemTaskMaxWakePeriodTime = value; }
        }

        public virtual DateTime? MiwiTaskMaxWakePeriodTime {
            get { return miwiTaskMaxWakePeriodTime; }
            set { miwiTaskMaxWakePeriodTime = value; }
        }

        public virtual DateTime? ManagerTaskMaxWakePeriodTime {
            get { return managerTaskMaxWakePeriodTime; }
            set { managerTaskMaxWakePeriodTime = value; }
        }

        /// <summary>
        /// Exposes the Order 46 field.
        /// </summary>
        public virtual int? GprsRxIdleTime {
            get { return gprsRxIdleTime; }
            set { gprsRxIdleTime = value; }
        }

        // OTHERS --------------------------------------------------------------

        /// <summary>Given a value</summary>
        public virtual int? SystemMBPL {
            // Each write-only setter in this group stores into the same field as a full-named
            // property above, so whichever name is written last wins. For example, setting
            // SystemMBPL to 5 and then SystemMaxBusyPeriodLength to 7 leaves 7. With no getter
            // here, reading goes through the full-named property.
            set { systemMaxBusyPeriodLength = value; }
        }

        /// <summary>Given a value</summary>
        public virtual int? MeasureTaskMWPS {
            // MeasureTaskMWPS and MeasureTaskMWPL write the Order 5 and 6 fields. The same start
            // then length pattern repeats below for the command, modem, miwi and manager tasks.
            set { measureTaskMaxWakePeriodStart = value; }
        }

        /// <summary>Given a value</summary>
        public virtual int? MeasureTaskMWPL {
            set { measureTaskMaxWakePeriodLength = value; }
        }

        /// <summary>Given a value</summary>
        public virtual int? CommandTaskMWPS {
            set { commandTaskMaxWakePeriodStart = value; }
        }

        /// <summary>Given a value</summary>
        public virtual int? CommandTaskMWPL {
            set { commandTaskMaxWakePeriodLength = value; }
        }

        /// <summary>Given a value</summary>
        public virtual int? ModemTaskMWPS {
            set { modemTaskMaxWakePeriodStart = value; }
        }

        /// <summary>Given a value</summary>
        public virtual int? ModemTaskMWPL {
            set { modemTaskMaxWakePeriodLength = value; }
        }

        /// <summary>Given a value</summary>
        public virtual int? MiwiTaskMWPS {
            set { miwiTaskMaxWakePeriodStart = value; }
        }

        /// <summary>Given a value</summary>
        public virtual int? MiwiTaskMWPL {
            set { miwiTaskMaxWakePeriodLength = value; }
        }

        /// <summary>Given a value</summary>
        public virtual int? ManagerTaskMWPS {
            set { managerTaskMaxWakePeriodStart = value; }
        }

        /// <summary>Given a value</summary>
        public virtual int? ManagerTaskMWPL {
            set { managerTaskMaxWakePeriodLength = value; }
        }

        /// <summary>Given a value</summary>
        public virtual DateTime? SystemMWPT {
            // The DateTime setters in this group write the Order 39 to 45 fields. SystemMWPT and
            // SystemMBPT reach the system wake and busy times.
            set { systemMaxWakePeriodTime = value; }
        }

        /// <summary>Given a value</summary>
        public virtual DateTime? SystemMBPT {
            set { systemMaxBusyPeriodTime = value; }
        }

        /// <summary>Given a value</summary>
        public virtual DateTime? MeasureTaskMWPT {
            set { measureTaskMaxWakePeriodTime = value; }
        }

        /// <summary>Given a value</summary>
        public virtual DateTime? CommandTaskMWPT {
            set { commandTaskMaxWakePeriodTime = value; }
        }

        /// <summary>Given a value</summary>
        public virtual DateTime ModemTaskMWPT {
            // ModemTaskMWPT takes a non-nullable DateTime, so through this name the modem time can
            // only be given a value, never reset to null. The implicit conversion stores the value
            // in the nullable field.
            set { modemTaskMaxWakePeriodTime = value; }
        }

        /// <summary>Given a value</summary>
        public virtual DateTime? MiwiTaskMWPT {
            set { miwiTaskMaxWakePeriodTime = value; }
        }

        /// <summary>Given a value</summary>
        public virtual DateTime? ManagerTaskMWPT {
            set { managerTaskMaxWakePeriodTime = value; }
        }

        // INTLAYER ------------------------------------------------------------

        [IEncoder(Exclude = true)]
        private int? statusReportID;

        /// <summary>
        /// Backed by a field marked Exclude = true with no Order, which keeps it out of the encoded
        /// set while it stays readable and writable here.
        /// </summary>
        public int? StatusReportID {
            get { return statusReportID; }
            set { statusReportID = value; }
        }

        /// <summary>
        /// Sets this instance as the report's ActivityStatusTask and changes nothing on this
        /// object, StatusReportID included. A null report makes the member access throw
        /// NullReferenceException.
        /// </summary>
        public void attach(StatusReport report)
        {
            report.ActivityStatusTask = this;
        }
    }
}
