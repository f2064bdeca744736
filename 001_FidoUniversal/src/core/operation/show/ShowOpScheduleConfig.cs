/*
 * Prepares the schedule configuration view with one preselected default schedule. The device cable
 * decides whether intensive mode applies. Intensive mode changes the default delay, length and
 * midnight setting read from configuration, and the totals offered to the view (0 h 20 min instead
 * of 24 h 60 min).
 */
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.ui;
using GalviNia.message.id;
using System;
using TorneLor.utility;

namespace FidoUniversal.core.operation.show
{
    public class ShowOpScheduleConfig : ShowOperation
    {
        public ShowOpScheduleConfig(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false) { }

        protected override bool doExecute()
        {
            FidoDeviceConfiguration fidoConfiguration = context.currentAction.DeviceConfiguration;
            var intensive = false;
            // Without a device configuration the common defaults are used; a null cable is checked
            // as 0.
            if (fidoConfiguration != null && ICable.isIntensiveG2O(fidoConfiguration.Cable ?? 0))
            {
                intensive = true;
            }
            SimpleSchedule[] scheduleArray = new SimpleSchedule[] { initFirstSchedule(intensive) };
            int totalHour = 24;
            int totalMinute = 60;
            // The default end date is now plus two minutes, e.g. 10:15:30 gives 10:17:30.
            var defaultEndDate = System.DateTime.Now + new TimeSpan(0, 2, 0);
            if (intensive)
            {
                totalHour = 0;
                totalMinute = 20;
            }
            object result = new
            {
                scheduleArray = scheduleArray,
                scheduleIndex = 0,
                scheduleID = 0,
                totalHour = totalHour,
                totalMinute = totalMinute,
                scheduleDate = defaultEndDate,
                disableIOffCycle = context.configuration.OperatorMeasureManaging,
                supportECO = new object[] { }
            };
            setData(result, "listSchedules");
            return true;
        }

        private SimpleSchedule initFirstSchedule(bool intensive)
        {
            TimeSpan? defaultDelay = null;
            TimeSpan? defaultLength = null;
            var forceMidnight = false;
            if (intensive)
            {
                defaultDelay = context.configuration.GetTimeSpanValue("Measure.ScheduleIntensiveDefaultDelay", "5m");
                defaultLength = context.configuration.GetTimeSpanValue("Measure.ScheduleIntensiveDefaultLength", "30m");
                forceMidnight = context.configuration.GetBooleanValue("Measure.ScheduleIntensiveDefaultMidnight", true);
            }
            else
            {
                defaultDelay = context.configuration.GetTimeSpanValue("Measure.ScheduleCommonDefaultDelay", "5m");
                defaultLength = context.configuration.GetTimeSpanValue("Measure.ScheduleCommonDefaultLength", "24h");
                forceMidnight = context.configuration.GetBooleanValue("Measure.ScheduleCommonDefaultMidnight", true);
            }
            var currentDate = System.DateTime.Now;
            // Milliseconds and then seconds are removed so the start falls on a whole minute. E.g.
            // 10:15:42.300 with a 5m delay gives 10:20:00 before the midnight choice below.
            currentDate = currentDate.AddMilliseconds(-1 * currentDate.Millisecond);
            currentDate = currentDate.AddSeconds(-1 * currentDate.Second);
            currentDate = currentDate.Add(defaultDelay.Value);
            // With forceMidnight the delayed time is discarded; the start is recomputed from now
            // plus one calendar day and passed through toDate.
            if (forceMidnight)
            {
                currentDate = System.DateTime.Now;
                currentDate = currentDate.addDate(DateUtility.CALENDAR.DATE, 1);
                currentDate = currentDate.toDate();
            }

            // TimeSpan.Hours holds only 0-23, so whole days are added back as 24 hours each. E.g.
            // 24h gives Days 1, Hours 0 and lengthHour 24, while 30m gives 0 hours and 30 minutes.
            int lengthHour = defaultLength.Value.Hours;
            if (defaultLength.Value.Days > 0)
                lengthHour += defaultLength.Value.Days * 24;
            // Start date and start time carry the same DateTime value.
            SimpleSchedule schedule = new SimpleSchedule
            {
                scheduleSelected = true,
                scheduleStartDate = currentDate,
                scheduleStartTime = currentDate,
                scheduleDurationHour = lengthHour,
                scheduleDurationMinute = defaultLength.Value.Minutes
            };
            return schedule;
        }
    }
}
