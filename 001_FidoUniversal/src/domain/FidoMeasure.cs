/*
 * Represents one recorded measurement as a tblFidoMeasure row, with summary values such as Min,
 * Avg and Max as columns, plus a list of timestamped samples held in a field. PushValue appends
 * samples to that list. ChangeLongToShortMeasureType reads the list's count to reclassify the
 * type, so it only has an effect after samples have been pushed. getTxtFilename builds an export
 * file name from the point, type, unit and start time.
 */
using TorneLor.util;
using TorneLor.utility;
using FidoUniversal.jalroza.domain;
using FidoUniversal.jalroza.domain.id;
using SQLite;
using System;
using System.Collections.Generic;

namespace FidoUniversal.domain
{
    [Table("tblFidoMeasure")]
    public class FidoMeasure
    {
        /// <summary>
        /// State starts at 0 and the sample list is created empty, so ListValues is not null on an
        /// instance built here.
        /// </summary>
        public FidoMeasure()
        {
            State = 0;
            listValues = new List<DateMeasureValueItem>();
        }

        /// <summary>
        /// Wraps the value in a MeasureValueItem paired with its time; samples are kept in call
        /// order, with no sorting or duplicate check.
        /// </summary>
        public void PushValue(DateTime time, double value)
        {
            MeasureValueItem item = new MeasureValueItem();
            item.Value = value;
            DateMeasureValueItem dvalue = new DateMeasureValueItem(time, item);
            listValues.Add(dvalue);
        }

        /// <summary>
        /// Only a Normal measure holding 300 to 600 samples inclusive becomes Short. For example,
        /// 450 samples turn Normal into Short, while 299 or 601 samples, any other type, or a null
        /// type leave MeasureTypeID unchanged.
        /// </summary>
        public void ChangeLongToShortMeasureType()
        {
            int listCount = listValues.Count;
            if ((listCount >= 300) && (listCount <= 600))
            {
                if (MeasureTypeID == (int)MeasureType.Normal)
                {
                    MeasureTypeID = (int)MeasureType.Short;
                }
            }
        }

        [AutoIncrement, PrimaryKey]
        public int? MeasureID { get; set; }

        public int? ScheduleEventID { get; set; }

        [MaxLength(50)]
        public string PointName { get; set; }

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

        [MaxLength(255)]
        public String MeasureNote { get; set; }

        [MaxLength(200)]
        public String DownloadDirpath { get; set; }

        public int? StatusID { get; set; }

        [MaxLength(200)]
        public String DaxFilepath { get; set; }

        [MaxLength(50)]
        public String OrderCode { get; set; }

        List<DateMeasureValueItem> listValues;

        /// <summary>
        /// Returns the field's list itself and has no setter, so callers add to or read the same
        /// list PushValue fills.
        /// </summary>
        public List<DateMeasureValueItem> ListValues
        {
            get { return listValues; }
        }

        /// <summary>
        /// Joins the point name (passed through replaceSlashWPC), an optional _ID suffix, the
        /// standard type name, the unit and the formatted start date with underscores. For example,
        /// point P1 with PointID 12, type name N and unit mV gives P1_ID12_N_mV_ plus the date and
        /// .txt. A null PointID drops the ID part, and a null FromDateTime makes .Value throw.
        /// </summary>
        public string getTxtFilename()
        {
            AStringBuilder sb = new AStringBuilder();
            string pointIdLabel = PointID == null ? "" : "_ID" + PointID;
            string pointName = StringUtility.replaceSlashWPC(PointName);
            sb.Append(pointName).Append(pointIdLabel).Append("_").Append(IMeasureTypeID.getStandardName(MeasureTypeID)).Append("_").Append(MeasureUnit).Append("_").Append(DateFormatter.toLocaleDateLog(FromDateTime.Value)).Append(".txt");
            return sb.ToString();
        }
    }
}
