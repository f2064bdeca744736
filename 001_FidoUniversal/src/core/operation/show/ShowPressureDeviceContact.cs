/*
 * Shows the device contact for pressure. It starts DevicePressureContactRequest through the device
 * manager and puts the returned operation's contactContainer into the view data under
 * deviceContact. A ShowListener is attached in the constructor.
 */
using FidoUniversal.core.operation.async;
using FidoUniversal.core.operation.listener;
using FidoUniversal.domain.js;
using FidoUniversal.ui;
using FidoUniversal.utility;


namespace FidoUniversal.core.operation.show
{
    public class ShowPressureDeviceContact : ShowOperation
    {
        public ShowPressureDeviceContact(CoreContext context, ViewDescriptor viewDescriptor) : base(context, viewDescriptor, false)
        {
            this.viewDescriptor = viewDescriptor;
            this.listener = new ShowListener(this.context);
        }

        protected override bool doExecute()
        {
            object result = new
            {
                deviceContact = context.deviceManager.StartAsyncOperation<DevicePressureContactRequest>().contactContainer,
            };
            setData(result, "deviceContact");
            return true;
        }
    }
}
