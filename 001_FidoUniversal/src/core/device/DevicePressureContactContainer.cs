using FidoUniversal.domain;

namespace FidoUniversal.core.device
{
    /// <summary>
    /// What a pressure device contact request sends to the interface: the step states, the battery
    /// kind and, once read, the monitor of the device.
    /// </summary>
    public class DevicePressureContactContainer
    {
        public bool isConfigurationEnable;
        public bool isExternalBattery;
        public DevicePressureContactStatus status;
        public PressureMonitorDevice monitor;

        public DevicePressureContactContainer()
        {
            this.status = new DevicePressureContactStatus();
        }
    }
}
