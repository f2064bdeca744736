/*
 * Decides whether a measure calendar event passes the schedule filter. Aborted events are dropped
 * by default, confirmed ones only when requested, and an optional start time keeps only events
 * that begin strictly after it.
 */
using GalviNia.message.bin;
using System;
namespace FidoUniversal.domain.Filters
{
    public class FilterSchedule
    {
        public bool ExcludeAbort { get; set; }
        public bool ExcludeConfirmed { get; set; }
        public DateTime? StartDateTime { get; set; }
        public FilterSchedule()
        {
            ExcludeAbort = true;
            ExcludeConfirmed = false;
        }

        public bool IsRequestedEvent(BinMeasureCalendarEvent calendarEvent)
        {
            bool match = true;
            if ((match) && (ExcludeAbort) && (calendarEvent.Aborted))
                match = false;
            if ((match) && (ExcludeConfirmed) && (calendarEvent.Confirmed))
                match = false;
            if (match)
            {
                // Events with no key or no begin time skip the time test. With StartDateTime
                // 10:00, an event beginning at 10:00 fails because the comparison is strict.
                if (StartDateTime != null && calendarEvent.Key != null)
                {
                    if (calendarEvent.Key.BeginDateTime != null)
                        match = StartDateTime.Value < (calendarEvent.Key.BeginDateTime.Value);
                }
            }
            return match;
        }
    }
}
