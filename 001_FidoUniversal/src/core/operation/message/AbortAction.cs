using System;

using FidoUniversal.core.device;

using FidoUniversal.core.operation.synchronization.cloud;
using FidoUniversal.domain;
using FidoUniversal.jalroza.operation;
using FidoUniversal.jalroza.domain.id;
using FidoUniversal.webbabel.domain.mask;
using TorneLor.utility;

namespace FidoUniversal.core.operation.message
{
    /// <summary>
    /// Marks an open action (state 0) as aborted (state 2), stops the running async operation and
    /// turns off request masks 2, 4 and 8.
    /// </summary>
    public class AbortAction : MessageOperation<Object>
    {
        public AbortAction(CoreContext context, FidoUniversal.jsLayer.Message message)
            : base(context, message)
        {
        }

        protected override bool doExecute(object data)
        {
            context.onActionAbort();     
            // A request still running for the action (e.g. the pressure contact request) is
            // stopped; its steps check for the stop.
            context.deviceManager.currentAsyncOperation?.Stop();

            ReviewAction action = context.currentAction;
            // Only an open action changes state, so aborting twice or aborting a finished action
            // keeps its state.
            if (action != null && action.ActionState == 0)
            {
                action.ActionState = 2;
                context.storeCurrentAction();
            }

            //Disable All Mask
			context.deviceManager.ToggleRequestMask(2, false);
            context.deviceManager.ToggleRequestMask(4, false);
            context.deviceManager.ToggleRequestMask(8, false);

            return true;
        }
    }
}
