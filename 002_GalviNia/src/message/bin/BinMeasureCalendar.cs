/*
 * Carries a measurement calendar message with operation id 111. It holds one event included under
 * a mask, the index of the next event, and a counted list of events. The event is encoded under
 * eventMask, and listEventsSize gives the loop count for the list that follows it.
 */
using System.Collections.Generic;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.id;
using GalviNia.utility;

namespace GalviNia.message.bin
{
	public class BinMeasureCalendar : BinMessage
	{
        /// <summary>
        /// Both constants share the value 0xffff, so one index value marks both an invalid event
        /// and the end of the calendar.
        /// </summary>
        public const int INVALID_EVENT_INDEX = 0xffff;
        public const int END_CALENDAR = INVALID_EVENT_INDEX;

        /// <summary>
        /// Marked as the mask of the event field, which the event's class encoder reads as its
        /// mask.
        /// </summary>
        [IEncoder(Order = 1, MaskOf = "event", DeviceType = IDeviceType.INT_TYPE)]
		
		private int? eventMask;
        [IEncoder(Order = 2)]
        [IClassEncoder(Mask = "eventMask")]
        
        private BinMeasureCalendarEvent @event;
        [IEncoder(Order = 3, DeviceType = IDeviceType.UINT_TYPE)]
        
        private int? nextEventIndex;
        /// <summary>
        /// Marked as the size of listEvents, so it should equal its Count when encoding. A value of
        /// 2 means two events follow.
        /// </summary>
        [IEncoder(Order = 4, SizeOf = "listEvents", DeviceType = IDeviceType.UINT_TYPE)]
        
        private int? listEventsSize;
        [ICollectionEncoder(Loop = "listEventsSize", Value = typeof(BinMeasureCalendarEvent))]
        [IEncoder(Order = 5)]
        private List<BinMeasureCalendarEvent> listEvents;

        public override int? OperationID
        {
            get
            {
                return 111;
            }
        }

        public virtual int? EventMask
        {
            get
            {
                return eventMask;
            }

            set
            {
                eventMask = value;
            }
        }

        public virtual BinMeasureCalendarEvent Event
        {
            get
            {
                return @event;
            }

            set
            {
                this.@event = value;
            }
        }

        public virtual int? NextEventIndex
        {
            get
            {
                return nextEventIndex;
            }

            set
            {
                nextEventIndex = value;
            }
        }

        public virtual int? ListEventsSize
        {
            get
            {
                return listEventsSize;
            }

            set
            {
                listEventsSize = value;
            }
        }

        public virtual List<BinMeasureCalendarEvent> ListEvents
        {
            get
            {
                return listEvents;
            }

            set
            {
                listEvents = value;
            }
        }

        public override void blow()
        {
            ClassUtility.blow(this);
        }

        /// <summary>
        /// Returns false for a null list and for an empty one.
        /// </summary>
        public virtual bool hasEvents()
        {
            return this.listEvents != null && this.listEvents.Count > 0;
        }
	}
}
