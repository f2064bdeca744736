/*
 * Saves the scope-issue note of the current action: six boolean flags from the web layer are
 * written into the action's operation mask, the note text is set and the action is stored.
 */
using FidoUniversal.core.operation.simple;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.utility;
using FidoUniversal.jalroza.domain.id;
using FidoUniversal.webbabel.domain.mask;
using TorneLor.utility;

namespace FidoUniversal.core.operation.message
{
    public class StoreActionNote : MessageOperation<JSReviewNote> 
    {
        public StoreActionNote(CoreContext context, FidoUniversal.jsLayer.Message message)
            : base(context, message)
        { 
        }

        protected override bool doExecute(JSReviewNote data)
        {
            ReviewAction revAct = context.currentAction;

			// A null mask starts from 0, so the first save builds the mask from these flags alone.
			int operationMask = revAct.OperationMask == null ? 0 : (int)revAct.OperationMask;

            // Each call writes one flag from the matching boolean in the note: battery, filter,
            // shunt, SIM, sampler board and cable.
            operationMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_SCOPE_ISSUE_DEVICE_BATTERY, operationMask, data.batteryChange);
			operationMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_SCOPE_ISSUE_DEVICE_FILTER, operationMask, data.filterChange);
			operationMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_SCOPE_ISSUE_POINT_SHUNT, operationMask, data.shuntChange);
			operationMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_SCOPE_ISSUE_SIM_CHANGE, operationMask, data.simChange);
			operationMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_SCOPE_ISSUE_CABLE_BOARD_CHANGE, operationMask, data.samplerBoardChange);
			operationMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_SCOPE_ISSUE_CABLE_CORRECTION, operationMask, data.cableChange);

            revAct.OperationMask = operationMask;

            revAct.ScopeIssueNotes = data.note;

            // The operation's result is the result of storing the action.
            return context.storeCurrentAction();  
        }
        

    }
}
