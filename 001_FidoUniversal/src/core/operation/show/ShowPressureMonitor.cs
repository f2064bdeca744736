/*
 * Shows pressure monitor samples. It toggles request mask 8 on and passes the current action's
 * PressureSmartMonitor to onDevicePressureMonitor with a logger. It then converts the action and
 * sends its pressure sampler list to the view under pressure-monitor.
 */
using FidoUniversal.domain.js;
using FidoUniversal.ui;
using FidoUniversal.utility;
using GalviNia.message.bin;
using GalviNia.logger;

namespace FidoUniversal.core.operation.show
{
    public class ShowPressureMonitor : ShowOperation
    {
        public ShowPressureMonitor(CoreContext context, ViewDescriptor viewDescriptor) : base(context, viewDescriptor, false)
        {
            this.viewDescriptor = viewDescriptor;
            this.listener = new listener.ShowListener(this.context);
        }

        protected override bool doExecute()
        {
            context.deviceManager.ToggleRequestMask(8, true);

            BinDeviceSmartMonitor monitorBin = null;
            var currentAction = context.currentAction;
            if (currentAction != null && currentAction.PressureSmartMonitor != null)
            {
                monitorBin = currentAction.PressureSmartMonitor;
            }
            else
            {
                // Without an action or a monitor snapshot the operation returns false and no data
                // is set, though mask 8 has already been toggled on.
                return false;
            }

            currentAction.onDevicePressureMonitor(monitorBin, new Logger("PRESSURE MONITOR REQUEST"));
            object result = new
            {
                @pressure_monitor = FidoJSDomainConverter.toPressureMonitorDevice(currentAction).listPreasureSamplers
            };

            setData(result, "pressure-monitor");
            return true;
        }
    }
}
