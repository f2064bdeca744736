/*
 * Stores one scheduled measurement for a device as a row of tblScheduleEvents and derives display
 * text and status flags from its columns. State is a bit mask: each flag property reads one mask
 * bit through BitMaskUtility and writes back into State, so all the flags share that one integer.
 * CompareTo orders events by state priority first and start time second, using those same flags.
 * Clone copies the event's columns into a new instance.
 */
using System;
using TorneLor.utility;
using GalviNia.message.bin;
using GalviNia.message.id;
using SQLite;

namespace FidoUniversal.domain
{
    [Table("tblScheduleEvents")]
    public class ScheduleEvent : IComparable<ScheduleEvent>
    {
        [AutoIncrement, PrimaryKey]
        public Int32? ScheduleEventID { get; set; }
        [NotNull]
        public Int32? DeviceID { get; set; }
        [MaxLength(50)]
        public string PointName { get; set; }
        public Int32? PointID { get; set; }
        public Int32? Cable { get; set; }
        [NotNull]
        public DateTime? FromDateTime { get; set; }
        public DateTime? ToDateTime { get; set; }
        public Int32? PageType { get; set; }
        public Int32? ScheduleIndex { get; set; }
        public Int32? MeasureType { get; set; }
        public Int32? SamplerMask { get; set; }
        public Int32? DeviceClass { get; set; }
        public Int32? ShuntMilliAmpere { get; set; }
        public Int32? ShuntMilliVoltage { get; set; }
        public Int32? TimeOn { get; set; }
        public Int32? TimeOff { get; set; }
        [MaxLength(100)]
        public string Username { get; set; }
        public Int32? State { get; set; }
        public Int32? Ac { get; set; }
        public Double? MeasureOffset { get; set; }
        public Int32? PageStatus { get; set; }
        [MaxLength(50)]
        public string OrderCode { get; set; }
        [MaxLength(50)]
        public String SecondPointName { get; set; }
        public Int32? SecondPointID { get; set; }
        [Ignore]
        public bool ActionDownloaded { get; set; }

        /// <summary>
        /// Builds the device class text with hyphens removed, then a hyphen and the device ID. A
        /// null DeviceClass falls back to G2, so DeviceClass null and DeviceID 15 give G2-15.
        /// </summary>
        [Ignore]
        public string DeviceCode
        {
            get
            {
                AStringBuilder builder = new AStringBuilder();
                string classname = (DeviceClass == null) ? "G2" : IDeviceClass.getText(DeviceClass);
                classname = classname.Replace("-", "");
                builder.Append(classname).Append("-").Append(DeviceID);
                return builder.ToString();
            }
        }

        /// <summary>
        /// Any page type other than the three known constants, including null, reads as UNKNOWN.
        /// </summary>
        [Ignore]
        public string PageTypeText
        {
            get
            {
                string pageText = "UNKNOWN";
                if (PageType == IPageType.PAGE_TYPE_COMMON)
                    pageText = "COMMON";
                else if (PageType == IPageType.PAGE_TYPE_INTENSIVE)
                    pageText = "INTENSIVE";
                else if (PageType == IPageType.PAGE_TYPE_REPORT)
                    pageText = "REPORT";
                return pageText;
            }
        }

        /// <summary>
        /// Each flag getter returns false for a null State. Each setter passes State, or 0 when it
        /// is null, with the new value to BitMaskUtility.setBitSet and stores the result, so every
        /// flag below edits the same State integer.
        /// </summary>
        [Ignore] public bool Completed
        {
            get
            {
                if (State == null) return false;
                return BitMaskUtility.areBitsSet(BinMeasureCalendarEvent.STATE_COMPLETED, State.Value);
            }
            set { State = BitMaskUtility.setBitSet(BinMeasureCalendarEvent.STATE_COMPLETED, State ?? 0, value); }
        }

        [Ignore]
        public bool Confirmed
        {
            get
            {
                if (State == null) return false;
                return BitMaskUtility.areBitsSet(BinMeasureCalendarEvent.STATE_CONFIRMED, State.Value);
            }
            set { State = BitMaskUtility.setBitSet(BinMeasureCalendarEvent.STATE_CONFIRMED, State ?? 0, value); }
        }
        [Ignore]
        public bool OnProgress
        {
            get
            {
                if (State == null) return false;
                return BitMaskUtility.areBitsSet(BinMeasureCalendarEvent.STATE_ON_PROGESS, State.Value);
            }
            set
            {
                State = BitMaskUtility.setBitSet(BinMeasureCalendarEvent.STATE_ON_PROGESS, State ?? 0,
                                                   value);
            }
        }
        [Ignore]
        public bool Scheduled
        {
            get
            {
                if (State == null) return false;
                return BitMaskUtility.areBitsSet(BinMeasureCalendarEvent.STATE_SCHEDULED, State.Value);
            }
            set
            {
                State = BitMaskUtility.setBitSet(BinMeasureCalendarEvent.STATE_SCHEDULED, State ?? 0, value);
            }
        }
        [Ignore]
        public bool Aborted
        {
            get
            {
                if (State == null) return false;
                return BitMaskUtility.areBitsSet(BinMeasureCalendarEvent.STATE_ABORTED, State.Value);
            }
            set
            {
                State = BitMaskUtility.setBitSet(BinMeasureCalendarEvent.STATE_ABORTED, State ?? 0,
                                                   value);
            }
        }


        /// <summary>
        /// True for a scheduled event that is neither in progress nor completed; like the other
        /// combinations, it reads only the State bits.
        /// </summary>
        [Ignore]
        public bool OnlyScheduled
        {
            get { return Scheduled && !OnProgress && !Completed; }
        }
        [Ignore]
        public bool OnlyOnProgress
        {
            get { return OnProgress && !Completed; }
        }
        [Ignore]
        public bool PageStatusMissing
        {
            get { return (PageStatus == IPageStatus.PAGE_MISSING) ; }
        }


        /// <summary>
        /// Copies the columns except ScheduleEventID, SecondPointName and SecondPointID, and does
        /// not copy ActionDownloaded, so the copy has no key of its own.
        /// </summary>
        public ScheduleEvent Clone()
        {
            return new ScheduleEvent
            {
                ScheduleIndex = ScheduleIndex,
                DeviceID = DeviceID,
                MeasureType = MeasureType,
                SamplerMask = SamplerMask,
                DeviceClass = DeviceClass,
                PointName = PointName,
                PointID = PointID,
                FromDateTime = FromDateTime,
                ToDateTime = ToDateTime,
                PageType = PageType,
                Cable = Cable,
                ShuntMilliAmpere = ShuntMilliAmpere,
                ShuntMilliVoltage = ShuntMilliVoltage,
                TimeOn = TimeOn,
                TimeOff = TimeOff,
                Username = Username,
                State = State,
                Ac = Ac,
                MeasureOffset = MeasureOffset,
                PageStatus = PageStatus,
                OrderCode = OrderCode,

            };
        }

        /// <summary>
        /// A null other sorts after this one. Otherwise state priority decides, and only a tie
        /// there falls through to the start time, so an ascending sort puts in-progress events
        /// first and, within a group, earlier starts first.
        /// </summary>
        public int CompareTo(ScheduleEvent other)
        {
            int compare = 0;
            if (other == null)
                compare = -1;
            else
            {
                compare = compareByState(other);
                if (compare == 0)
                    compare = compareByDate(other);
            }
            return compare;
        }


        /// <summary>
        /// A null State sorts after a non-null one, and two null or equal States tie, so page
        /// status is never consulted for equal States. For differing States the groups rank
        /// in-progress, then scheduled but not completed, then completed but not confirmed, then
        /// missing page. Example: this OnProgress against a completed other gives -1, which puts
        /// this first. The in-progress test does not check the completed bit.
        /// </summary>
        private int compareByState(ScheduleEvent compare)
        {
            int icompare = 0;
            Int32? comparestate = compare.State;
            if (comparestate != null && State == null)
                icompare = 1;
            else if (comparestate == null && State != null)
                icompare = -1;
            else if (comparestate != null && comparestate.Value != State.Value)
            {
                if (OnProgress)
                    icompare = compare.OnProgress ? 0 : -1;
                else if (compare.OnProgress)
                    icompare = 1;
                else if (Scheduled && !Completed)
                    icompare = (compare.Scheduled && !compare.Completed) ? 0 : -1;
                else if (compare.Scheduled && !compare.Completed)
                    icompare = 1;
                else if (Completed && !Confirmed)
                    icompare = (compare.Completed && !compare.Confirmed) ? 0 : -1;
                else if (compare.Completed && !compare.Confirmed)
                    icompare = 1;
                else if(PageStatusMissing && !compare.PageStatusMissing)
                    icompare = -1;
                else if (compare.PageStatusMissing && !PageStatusMissing)
                    icompare = 1;
                else
                    icompare = 0;
            }
            return icompare;
        }

        /// <summary>
        /// Null start times sort last and earlier starts sort first. This at 08:00 against other at
        /// 09:00 finds the other's ticks larger and returns -1.
        /// </summary>
        private int compareByDate(ScheduleEvent compare)
        {
            int icompare = 0;
            DateTime? comparedate = compare.FromDateTime;
            if (comparedate != null && FromDateTime == null)
                icompare = 1;
            else if (comparedate == null && FromDateTime != null)
                icompare = -1;
            else if (comparedate != null && comparedate.Value.Ticks != FromDateTime.Value.Ticks)
            {
                icompare = 1;
                if ((comparedate.Value.Ticks) > (FromDateTime.Value.Ticks))
                    icompare = -1;
            }
            return icompare;
        }


    }
}
