using System;


namespace FidoUniversal.domain.js
{
    /// <summary>
    /// Sampler settings; multiplier is applied to the sampler's readings.
    /// </summary>
    public class SimpleSampler
    {
        public int samplerID;
        public int measureUnit;
        public String measureUnitText;
        public Boolean samplerActive;
        public double multiplier;
    }
}
