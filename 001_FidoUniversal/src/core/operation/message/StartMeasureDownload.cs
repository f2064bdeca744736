/*
 * Starts the device schedule download in the background when the current action has at least one
 * schedule queued. The boolean payload is not consulted, and the result is true whether or not a
 * download was started.
 */
using TorneLor.utility;
using FidoUniversal.jsLayer;
using FidoUniversal.jalroza.domain;
using FidoUniversal.jalroza.operation;
using FidoUniversal.core.operation.async;
using FidoUniversal.domain.js;

namespace FidoUniversal.core.operation.message
{
    public class StartMeasureDownload : MessageOperation<bool>
    {
        public StartMeasureDownload(CoreContext context, Message message) : base(context, message)
        {
        }

        protected override bool doExecute(bool data)
        {

            if (context.currentAction.ListScheduleToDownload != null && context.currentAction.ListScheduleToDownload.Count > 0)
            {
                context.deviceManager.StartAsyncOperation<DeviceScheduleDownload>();
            }
            return true;
        }



    }
}
