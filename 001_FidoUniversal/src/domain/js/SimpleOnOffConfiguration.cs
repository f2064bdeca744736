/*
 * On/off cycle settings behind an active flag; every timing field is nullable, so an unset value
 * stays apart from zero.
 */
using System;


namespace FidoUniversal.domain.js
{
    public class SimpleOnOffConfiguration
    {
        public Boolean active;
        public int? cycleOn;
        public int? cycleOff;
        public int? switchOffSampleDelay;
        public int? sampleLength;
        public int? afterMeasureDelay;
    }
}
