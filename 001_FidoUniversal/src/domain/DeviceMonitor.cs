/*
 * Groups nullable readings for one device with a list of SamplerMonitor entries; all fields are
 * public and start null.
 */
using System.Collections.Generic;

namespace FidoUniversal.domain
{
    public class DeviceMonitor
    {
        public int? battery;
        public int? gsmSQ;
        public int? systemRestartCounter;
        public int? externalVoltage;
        public int? chargingCurrent;
        public int? samplerMask;
        public List<SamplerMonitor> listSamplers;
    }
}
