/*
 * Handles a connect-device message: it starts communication with the given device and, on success,
 * puts the device info, marked connected, back on the message as its data.
 */
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.jsLayer;
using GalviNia.message.id;

namespace FidoUniversal.core.operation.message
 {
    public class ConnectDevice : MessageOperation<SimpleDevice> {

        public ConnectDevice(CoreContext context, Message message) : base(context, message)
        {
        }

        protected override bool doExecute(SimpleDevice device)
        {
            var result = context.deviceManager.StartDeviceCommunication(device);

            if (result)
            {
                // ASSUME SYNCHRONOUS CONNECTION
                
                var deviceInfo = context.deviceManager.GetSimpleDeviceInfo();

                // If the manager returns no info, an empty SimpleDevice is still pushed, so the
                // reply still carries the connected flag.
                if (deviceInfo == null)
                {
                    deviceInfo = new SimpleDevice();
                }

                deviceInfo.connected = true;

                pushData(deviceInfo);
            }

            return result;
        }
    }
}
