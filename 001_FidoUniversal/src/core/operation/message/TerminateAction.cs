/*
 * Ends the current action normally: it moves the action from open state 0 to state 1 and stores
 * it, then turns off request masks 2, 4 and 8. Unlike AbortAction, it does not stop a running
 * async operation.
 */
using System;

using FidoUniversal.core.operation.synchronization.cloud;
using FidoUniversal.domain;
using FidoUniversal.core.device;
using FidoUniversal.jalroza.operation;
using FidoUniversal.jalroza.domain.id;
using FidoUniversal.webbabel.domain.mask;
using TorneLor.utility;

namespace FidoUniversal.core.operation.message
{
    public class TerminateAction : MessageOperation<Object>
    {
        public TerminateAction(CoreContext context, FidoUniversal.jsLayer.Message message)
            : base(context, message)
        {
        }

        protected override bool doExecute(object data)
        {
            context.onActionTerminate();

            ReviewAction action = context.currentAction;
            // Only an open action changes; an action already at state 1 or 2 is not stored again.
            if (action != null && action.ActionState == 0)
            {
                action.ActionState = 1;
                context.storeCurrentAction();
            }

            //Disable All Mask
			context.deviceManager.ToggleRequestMask(2, false);
			context.deviceManager.ToggleRequestMask(4, false);
			context.deviceManager.ToggleRequestMask(8, false);


            // Always true, even when there is no current action.
            return true;
        }
    }
}
