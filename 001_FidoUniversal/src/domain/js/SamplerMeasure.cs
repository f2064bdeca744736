/*
 * One sampler's measure: unit code and text, minimum, average and maximum values, and a validity
 * ID.
 */
using System;


namespace FidoUniversal.domain.js
{
    public class SamplerMeasure
    {
        public int samplerID;
        public int measureUnit;
        public String measureUnitText;
        public double measureMin;
        public double measureAvg;
        public double measureMax;
        public int measureValidID;
    }
}
