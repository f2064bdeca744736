/*
 * Copies the second, third and fourth point IDs and names, a changed device ID and two point flags
 * from the web layer into the current action. The values go into its installation data and
 * operation mask, and the action is then stored, with progress at 0 of 1 before and 1 of 1 after.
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
    public class StoreInstallationSecondary : MessageOperation<InstallationConfigurationItem> 
    {
        public StoreInstallationSecondary(CoreContext context, FidoUniversal.jsLayer.Message message)
            : base(context, message)
        {
        }

        protected override bool doExecute(InstallationConfigurationItem data)
        {
            ReviewAction reviewAction = context.currentAction;

            ReviewInstallation reviewInstallation = reviewAction.ReviewInstallation;

            setSimpleProgress(0, 1);

            // A null payload changes nothing, but the action is still stored and that result is
            // returned.
            if (data != null)
            {
                reviewInstallation.SecondPointID = data.secondPointID;
                reviewInstallation.SecondPointName = data.secondPointName;
                reviewInstallation.ThirdPointID = data.thirdPointID;
                reviewInstallation.ThirdPointName = data.thirdPointName;
                reviewInstallation.FourthPointID = data.fourthPointID;
                reviewInstallation.FourthPointName = data.fourthPointName;
                reviewInstallation.ChangeDeviceID = data.changedDeviceID;

				// A null mask counts as 0; only the external antenna and external box flags are
				// written here.
				int operationMask = reviewAction.OperationMask == null ? 0 : (int)reviewAction.OperationMask;

                operationMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_POINT_EXTERNAL_ANTENNA, operationMask, data.externalAntenna);
                operationMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_POINT_EXTERNAL_BOX, operationMask, data.externalBox);

                reviewAction.OperationMask = operationMask;
            }

            setSimpleProgress(1, 1);

            // The operation's result is the result of storing the action.
            return context.storeCurrentAction();
        }
    }
}
