/*
 * Maps tblLatestMeasure, which repeats the summary columns of FidoMeasure. It lacks FidoMeasure's
 * ScheduleEventID, MeasureNote, DownloadDirpath, DaxFilepath and sample list. MeasureID is the
 * primary key without AutoIncrement, so its value must be supplied. PointID, optional in
 * FidoMeasure, is required here.
 */
using SQLite;
using System;

namespace FidoUniversal.domain
{
    [Table("tblLatestMeasure")]
    public class LatestMeasure
    {
        [PrimaryKey]
        public int? MeasureID { get; set; }

        [MaxLength(50)]
        public String PointName { get; set; }

        [NotNull]
        public int? PointID { get; set; }

        public int? DeviceID { get; set; }

        [NotNull]
        public DateTime? FromDateTime { get; set; }

        public DateTime? ToDateTime { get; set; }

        public double? Min { get; set; }

        public double? Avg { get; set; }

        public double? Max { get; set; }

        public double? MaxLevel { get; set; }

        public double? MinLevel { get; set; }

        public double? MaxLevelOutTime { get; set; }

        public double? MinLevelOutTime { get; set; }

        public double? Timebase { get; set; }

        public double? MeasureOffset { get; set; }

        public int? MeasureValidID { get; set; }

        public int? MeasureTypeID { get; set; }

        public int? MeasureControlID { get; set; }

        public int? MeasureNumber { get; set; }

        public int? State { get; set; }

        [MaxLength(100)]
        public string Username { get; set; }

        [MaxLength(50)]
        public String MeasureUnit { get; set; }

        [MaxLength(50)]
        public String ToolCode { get; set; }

        public int? StatusID { get; set; }

        [MaxLength(50)]
        public String OrderCode { get; set; }
    }
}
