/*
 * A SamplerMonitor carrying one pressure sampler's register address, operator code, type, value
 * and name.
 */
using FidoUniversal.domain.pressure;

namespace FidoUniversal.domain
{
    public class PressureSamplerMonitor : SamplerMonitor
    {
        public PressureSamplerMonitor()
        {
            // samplerType starts at 0 instead of null.
            this.samplerType = 0;
        }

        public int? registerAddress { get; set; }
        public string operatorCode { get; set; }
        public int? samplerType { get; set; }
        public float? samplerValue { get; set; }
        public string name { get; set; }
    }
}
