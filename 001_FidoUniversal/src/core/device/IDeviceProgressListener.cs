/*
 * Receives a message type code and whether that message succeeded.
 */
namespace FidoUniversal.core.device
{
    public interface IDeviceProgressListener
    {
        void OnMessageProgress(int messageType, bool success);
    }
}
