/*
 * A ShowMonitor variant whose only change is that getInputItemName returns listSamplers.
 */
using FidoUniversal.ui;

namespace FidoUniversal.core.operation.show
{
    public class ShowTlcMonitor : ShowMonitor
    {
        public ShowTlcMonitor(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor) { }

        protected override string getInputItemName()
        {
            return "listSamplers";
        }
    }
}
