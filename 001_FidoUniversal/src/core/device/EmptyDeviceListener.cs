/*
 * Implements IDeviceListener with empty virtual bodies, which cover port, connection, message and
 * firmware update events. EmptyCathodicDeviceListener builds on it, so cathodic listeners inherit
 * these empty defaults as well.
 */
using GalviNia.device;
using GalviNia.message.bin;

namespace FidoUniversal.core.device
{
    /// <summary>
    /// A device listener that ignores every callback, so subclasses override only the ones they
    /// need.
    /// </summary>
    public class EmptyDeviceListener : IDeviceListener
    {
        public virtual void onDeviceMessageNotify(DeviceMessage notify, IDeviceMessageListener listener)
        {
        }

        public virtual void onDeviceMessageResponse(DeviceMessage response, DeviceMessage notify, IDeviceMessageListener listener)
        {
        }

        public virtual void onDeviceComPortDoesNotExist(string portname)
        {
        }

        public virtual void onDeviceConnected(BinBirth birth)
        {
        }

        public virtual void onDeviceDisconnect()
        {
        }

        public virtual void onPortConnected(string portname)
        {
        }

        public virtual void onPortDisconnected()
        {
        }

        public virtual void onDeviceFirmwareUpdateStart()
        {
        }

        /// <summary>
        /// The default ignores progress. An override that reports it gets completed, total and
        /// remaining in a single call.
        /// </summary>
        public virtual void onDeviceFirmwareUpdateProgress(int completed, int total, int remaining)
        {
        }

        public virtual void onDeviceFirmwareUpdateComplete(bool success, bool stopped)
        {
        }
    }
}
