/*
 * Copies the APN address, username, password and SMSC phone from the message's MobileProvider into
 * the current action's modem configuration, then stores the action.
 */
using FidoUniversal.domain;
using FidoUniversal.jsLayer;
using FidoUniversal.webbabel.domain.mask;
using GalviNia.message.id;

namespace FidoUniversal.core.operation.message
{
    public class StoreModemConfiguration : MessageOperation<MobileProvider>
    {
        public StoreModemConfiguration(CoreContext context, Message message) : base(context, message)
        {
        }

        protected override bool doExecute(MobileProvider data)
        {
            var deviceConfiguration = context.currentAction.DeviceConfiguration;

            // With no device configuration or no data nothing is copied, yet the action is still
            // stored and its result returned.
            if (deviceConfiguration != null && data != null)
            {
                deviceConfiguration.ModemConfiguration.PrivateApnAddress = data.ApnAddress;
                deviceConfiguration.ModemConfiguration.PrivateApnUsername = data.ApnUsername;
                deviceConfiguration.ModemConfiguration.PrivateApnPassword = data.ApnPassword;
                deviceConfiguration.ModemConfiguration.SmscPhone = data.SmscPhone;
            }

            return context.storeCurrentAction();
        }
    }
}
