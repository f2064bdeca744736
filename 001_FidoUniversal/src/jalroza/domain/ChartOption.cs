/*
 * Holds the settings for drawing a chart: channel, which of the min, avg and max curves to draw,
 * the measures, per-series options, optional value and time bounds, and line and threshold
 * styling. One private node reference, nodeID plus its type code nodeTypeID, is read through
 * paired checks and getters. The type code decides whether the node is a zone, manager, plant,
 * system or point, and only the matching getter returns the ID. Series options live in a map keyed
 * by series ID, which the list-based getter and setter convert to and from.
 */
using System;
using System.Collections.Generic;
using System.Text;

using GalviNia.utility;

namespace FidoUniversal.jalroza.domain
{   
    public class ChartOption
    {
        /// <summary>
        /// Three thickness levels numbered 0 to 2; they are static fields rather than constants, so
        /// they can be reassigned at run time.
        /// </summary>
        public static int LINE_THICKNESS_1 = 0;
        public static int LINE_THICKNESS_2 = 1;
        public static int LINE_THICKNESS_3 = 2;

        public int channelID { get; set; }
        public Boolean drawMax { get; set; }
        public Boolean drawAvg { get; set; }
        public Boolean drawMin { get; set; }
        /// <summary>
        /// Set together with nodeTypeID; both must be non-null for any of the is...Selected checks
        /// to be true.
        /// </summary>
        private int? nodeID { get; set; }
        /// <summary>
        /// Type code for nodeID as the checks below read it: 1 zone, 2 manager, 3 plant, 4 system,
        /// 5 point; any other code matches none of them.
        /// </summary>
        private int? nodeTypeID { get; set; }
        public List<int?> listMeasureID { get; set; }
        /// <summary>
        /// Keyed by each option's seriesID when filled through setListSeriesOptions.
        /// </summary>
        public HashMap<int?, ChartSeriesOption> mapSeriesOptions { get; set; }
        public double? valueLBound { get; set; }
        public double? valueUBound { get; set; }
        public DateTime? timeLBound { get; set; }
        public DateTime? timeUBound { get; set; }
        public int lineThickness { get; set; }
        public bool drawSpline { get; set; }
        public bool drawShapes { get; set; }
        public double yThreshold { get; set; }
        public bool drawThreshold { get; set; }
        public bool singleMeasure { get; set; }

        /// <summary>
        /// Writes one name:value line per field, each ended by CRLF; the node selection and the
        /// series options map are not included.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("channelID:").Append(channelID).Append("\r\n");
            buffer.Append("drawMax:").Append(drawMax).Append("\r\n");
            buffer.Append("drawAvg:").Append(drawAvg).Append("\r\n");
            buffer.Append("drawMin:").Append(drawMin).Append("\r\n");
            buffer.Append("listMeasureID:").Append(getListText(listMeasureID)).Append("\r\n");
            buffer.Append("valueLBound:").Append(valueLBound).Append("\r\n");
            buffer.Append("valueUBound:").Append(valueUBound).Append("\r\n");
            buffer.Append("timeLBound:").Append(timeLBound).Append("\r\n");
            buffer.Append("timeUBound:").Append(timeUBound).Append("\r\n");
            buffer.Append("lineThickness:").Append(lineThickness).Append("\r\n");
            buffer.Append("drawSpline:").Append(drawSpline).Append("\r\n");
            buffer.Append("drawShapes:").Append(drawShapes).Append("\r\n");
            buffer.Append("yThreshold:").Append(yThreshold).Append("\r\n");
            buffer.Append("drawThreshold:").Append(drawThreshold).Append("\r\n");
            buffer.Append("singleMeasure:").Append(singleMeasure).Append("\r\n");

            return buffer.ToString();
        }

        /// <summary>
        /// Returns an empty string for a null or empty list; otherwise each item is followed by ",
        /// ", so [3, 7] renders as "[3, 7, ]".
        /// </summary>
        private string getListText(List<int?> list)
        {
            StringBuilder buffer = new StringBuilder();

            if (list != null && list.Count > 0)
            {
                buffer.Append("[");

                foreach(int? item in list)
                {
                    buffer.Append(item).Append(", ");
                }

                buffer.Append("]");
            }

            return buffer.ToString();
        }

        /// <summary>
        /// True only when both bounds are set; a lower bound alone returns false, and so does an
        /// upper bound alone. hasTimeBound applies the same rule to the time bounds.
        /// </summary>
        public bool hasValueBound()
        {
            if (valueLBound != null)
            {
                return valueUBound != null;
            }

            return false;
        }

        public bool hasTimeBound()
        {
            if (timeLBound != null)
            {
                return timeUBound != null;
            }

            return false;
        }

        /// <summary>
        /// Both node fields must be set and the type code must be 1; the four checks below follow
        /// the same pattern with codes 2 to 5.
        /// </summary>
        public bool isZoneSelected()
        {
            bool selected = nodeID != null && nodeTypeID != null;

            if (selected)
            {
                selected = (int)nodeTypeID == 1;
            }

            return selected;
        }

        public bool isManagerSelected()
        {
            bool selected = nodeID != null && nodeTypeID != null;

            if (selected)
            {
                selected = (int)nodeTypeID == 2;
            }

            return selected;
        }

        public bool isPlantSelected()
        {
            bool selected = nodeID != null && nodeTypeID != null;

            if (selected)
            {
                selected = (int)nodeTypeID == 3;
            }

            return selected;
        }

        public bool isSystemSelected()
        {
            bool selected = nodeID != null && nodeTypeID != null;

            if (selected)
            {
                selected = (int)nodeTypeID == 4;
            }

            return selected;
        }

        public bool isPointSelected()
        {
            bool selected = nodeID != null && nodeTypeID != null;

            if (selected)
            {
                selected = (int)nodeTypeID == 5;
            }

            return selected;
        }

        /// <summary>
        /// Returns nodeID only when the node is a zone, otherwise null; for example, with
        /// nodeTypeID 3 this returns null while getPlantID returns the ID. The other four getters
        /// follow the same rule.
        /// </summary>
        public int? getZoneID()
        {
            int? zoneID = null;

            if (isZoneSelected())
            {
                zoneID = nodeID;
            }

            return zoneID;
        }

        public int? getManagerID()
        {
            int? managerID = null;

            if (isManagerSelected())
            {
                managerID = nodeID;
            }

            return managerID;
        }

        public int? getPlantID()
        {
            int? plantID = null;

            if (isPlantSelected())
            {
                plantID = nodeID;
            }

            return plantID;
        }

        public int? getSystemID()
        {
            int? systemID = null;

            if (isSystemSelected())
            {
                systemID = nodeID;
            }

            return systemID;
        }

        public int? getPointID()
        {
            int? pointID = null;

            if (isPointSelected())
            {
                pointID = nodeID;
            }

            return pointID;
        }

        /// <summary>
        /// Returns a new list, so adding to or removing from it leaves the map unchanged; a null or
        /// empty map gives an empty list.
        /// </summary>
        public List<ChartSeriesOption> getListSeriesOptions()
        {
            List<ChartSeriesOption> listSeriesOptions = new List<ChartSeriesOption>();

            if (mapSeriesOptions != null && mapSeriesOptions.Count > 0)
            {
                listSeriesOptions.AddRange(mapSeriesOptions.Values);
            }

            return listSeriesOptions;
        }

        /// <summary>
        /// Only a non-empty list replaces the map, with a fresh one keyed by seriesID; a null or
        /// empty list leaves any existing map as it was.
        /// </summary>
        public void setListSeriesOptions(List<ChartSeriesOption> listSeriesOptions)
        {
            if (listSeriesOptions != null && listSeriesOptions.Count > 0)
            {
                mapSeriesOptions = new HashMap<int?, ChartSeriesOption>();

                foreach (ChartSeriesOption seriesOption in listSeriesOptions)
                {
                    mapSeriesOptions.Add(seriesOption.seriesID, seriesOption);
                }
            }
        }

        /// <summary>
        /// Returns null when no map has been set; otherwise it returns whatever the map's indexer
        /// gives for seriesID.
        /// </summary>
        public ChartSeriesOption getSeriesOption(int? seriesID)
        {
            ChartSeriesOption chartSeriesOption = null;

            if (mapSeriesOptions != null)
            {
                chartSeriesOption = mapSeriesOptions[seriesID];
            }

            return chartSeriesOption;
        }
    }
}
