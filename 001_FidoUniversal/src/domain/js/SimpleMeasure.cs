/*
 * One measure row with a selection flag, measure and point IDs, point name, start time, unit code
 * and text, minimum, average and maximum values, and a validity ID.
 */
using System;


namespace FidoUniversal.domain.js
{
    public class SimpleMeasure
    {
        public Boolean measureSelected;
        public int measureID;
        public int pointID;
        public String pointName;
        public DateTime fromDateTime;
        public int measureUnit;
        public String measureUnitText;
        public double measureMin;
        public double measureAvg;
        public double measureMax;
        public int measureValidID;
    }
}
