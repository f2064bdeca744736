/*
 * Holds four sorted maps keyed by sampler ID: analog samplers, digital samplers, active analog
 * samplers, and lists of analog samplers per key. The constructor empties all four through init.
 */
using FidoUniversal.domain.pressure;
using System.Collections.Generic;

namespace FidoUniversal.domain
{
    public class PressureSamplers
    {
        private readonly IDictionary<int?, AnalogPressureSampler> mapAnalogSamplers = new SortedDictionary<int?, AnalogPressureSampler>();
        private readonly IDictionary<int?, DigitalPressureSampler> mapDigitalSamplers = new SortedDictionary<int?, DigitalPressureSampler>();
        
        private IDictionary<int?, AnalogPressureSampler> mapActiveSamplers = new SortedDictionary<int?, AnalogPressureSampler>();
        private IDictionary<int?, IList<AnalogPressureSampler>> mapAnalogSamplersTypes = new SortedDictionary<int?, IList<AnalogPressureSampler>>();

        public PressureSamplers()
        {
            init();
        }

        private void init()
        {
            mapAnalogSamplers.Clear();
            mapDigitalSamplers.Clear();
            this.mapActiveSamplers.Clear();
            this.mapAnalogSamplersTypes.Clear();
        }

        /// <summary>
        /// Builds an analog sampler with Active set to 0 and the given ID.
        /// </summary>
        private void pushAnalogSampler(int? pressureSamplerID)
        {
            AnalogPressureSampler sampler = new AnalogPressureSampler();
            sampler.Active = 0;
            sampler.PressureSamplerID = (pressureSamplerID);
        }
    }
}
