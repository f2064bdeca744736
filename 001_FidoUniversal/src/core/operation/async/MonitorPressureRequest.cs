/*
 * Reads the pressure smart monitor data from the device, records it on the current ReviewAction,
 * and returns that action's pressure monitor view as the result for "onPressureMonitor" listeners.
 */
using FidoUniversal.core.device;
using GalviNia.message.bin;
using FidoUniversal.domain;
using GalviNia.logger;
using FidoUniversal.utility;

namespace FidoUniversal.core.operation.async
{
    public class MonitorPressureRequest : AsyncOperation
    {
        public MonitorPressureRequest(CoreContext context, DeviceCommunication device) 
            : base(context, device, "onPressureMonitor") { }

        public override object doExecute()
        {
            BinDeviceSmartMonitor dataObject = device.putPressureSmartMonitor();

            ReviewAction actionObject = context.currentAction;
            actionObject.onDevicePressureMonitor(dataObject, new Logger("PRESSURE MONITOR REQUEST"));

            return actionObject.toPressureMonitorDevice();
        }
    }
}
