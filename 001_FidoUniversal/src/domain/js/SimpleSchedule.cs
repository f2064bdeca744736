/*
 * Schedule row with selection and download flags. Start date and start time are separate DateTime
 * fields, and the duration is split into hours and minutes, so 90 minutes is stored as 1 and 30.
 */
using System;


namespace FidoUniversal.domain.js
{
    public class SimpleSchedule
    {
        public Boolean scheduleSelected;
        public int scheduleID;
        public String pointName;
        public String cableText;
        public DateTime scheduleStartDate;
        public DateTime scheduleStartTime;
        public int scheduleDurationHour;
        public int scheduleDurationMinute;
        public String scheduleOrderCode;
        public String correctiveOrderCode;
        public int scheduleStatus;
        public Boolean toDownload;
    }
}
