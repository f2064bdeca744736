/*
 * Holds a main and an extended battery reading and a list of pressure sampler monitors.
 */
using FidoUniversal.domain.pressure;
using System.Collections.Generic;

namespace FidoUniversal.domain
{
    public class PressureMonitorDevice
    {
        public int? battery { get; set; }
        public int? extBattery { get; set; }
        public List<PressureSamplerMonitor> listPreasureSamplers;
    }
}
