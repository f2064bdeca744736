/*
 * Polls the device with a birth request and reports connection changes to "onDeviceStatusChange".
 * A birth reply when none was held before triggers recognition and a new-device status. A missing
 * reply when one was held triggers three more checks; if all fail, the device is cleared and
 * reported disconnected. Every other case returns null, so listeners hear only of changes.
 */
using FidoUniversal.core.device;
using FidoUniversal.domain.js;

namespace FidoUniversal.core.operation.async
{
    public class SyncRequest : AsyncOperation
    {
        /// <summary>
        /// Set true by Recognize after a successful recognition; nothing in this class sets it back
        /// to false.
        /// </summary>
        public bool NewDeviceConnected { set; get; }

        public SyncRequest(CoreContext context, DeviceCommunication device) : base(context, device, "onDeviceStatusChange")
        {
            NewDeviceConnected = false;
        }

        public override object doExecute()
        {
            int status = 0;
            SimpleDevice simpleDevice = null;

            var hadBirth = (CurrentDevice.birth != null);
            var getBirth = CurrentDevice.putBinBirthRequest(false, false);

            if (getBirth && !hadBirth)
            {
                Logger.debug("POSSIBLE NEW DEVICE CONNECTED");

                Recognize();

                if (NewDeviceConnected)
                {
                    status = 12; // DEVICE_NEW_CONNECTED
                    simpleDevice = CurrentDevice.SimpleDevice;
                    simpleDevice.connected = true;
                }
            }
            else if (!getBirth & hadBirth)
            {
                Logger.debug("POSSIBLE DEVICE DISCONNECTED");

                if (CheckDisconnected())
                {
                    Logger.info("FOUND DEVICE DISCONNECTED!");
                    CurrentDevice.Clear();
                    status = 11; // DEVICE_DISCONNECTED
                }
            }

            return (status != 0) ? new { statusCode = status, device = simpleDevice } : null;
        }

        private void Recognize()
        {
            // Recognition runs over the current device's io and bridge; on success the recognized
            // device replaces CurrentDevice, and the previous bridgingDevice is carried over to
            // it.
            var recognize = new RecognizeDeviceCommunication(context, CurrentDevice.io, CurrentDevice.bridge, true);
            if (recognize.Execute())
            {
                NewDeviceConnected = true;

                var bridgingDevice = CurrentDevice.bridgingDevice;
                CurrentDevice = recognize.CurrentDevice;
                CurrentDevice.InitSimpleDevice();
                CurrentDevice.bridgingDevice = bridgingDevice;

                Logger.info("DEVICE \"{0}\" RECOGNIZED", CurrentDevice.SimpleDevice);
            }
        }

        private bool CheckDisconnected()
        {
            var result = false;

            // Up to three birth requests, each passing 1700 as an extra argument; the first
            // success ends the loop and means the device is still connected.
            for (int i = 3; (i > 0) && !result; --i)
            {
                result = CurrentDevice.putBinBirthRequest(false, false, 1700);
                Logger.debug("CHECK DEVICE CONNECTED TRY {0} result={1}", i, result);
            }

            return !result;
        }
    }
}
