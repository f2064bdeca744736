using GalviNia.device;
using GalviNia.gateway;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.tcp;
using GalviNia.service;

namespace GalviNia.action.gateway
{
    /// <summary>
    /// An abstract response object for the gateway service, to simplify tcp logging and
    /// protection against erroneous stream interactions (since they are asynchronous).
    /// </summary>
    public abstract class GatewayResponse<T> : ActionResponse<GatewayInstance<DeviceConnector, GatewayContext>, GatewayService<DeviceConnector, GatewayContext>, GatewayContext, T> where T : TcpMessage
    {

        /// <summary>
        /// The type of operation being handled
        /// </summary>
        /// <param name="input">The original message class</param>
        /// <param name="io">The service bridge to core.</param>
        /// <param name="device">The device that connected.</param>
        /// <exception cref="GatewayServiceException"></exception>
        /// <returns>The response TcpMessage class.</returns>
        protected internal abstract TcpMessage getResponse(ServiceBridge io, T input, Device device, Logger logger);

        /// <summary>
        /// Mandatory settings.
        /// </summary>
        /// <param name="instance">The connection instance</param>
        /// <param name="header">The original header class.</param>
        /// <param name="replyClosing">Whether the reply closes the connection</param>
        public GatewayResponse(GatewayInstance<DeviceConnector, GatewayContext> instance, TcpHeader header, bool replyClosing)
            : base(instance, header, replyClosing)
        {
            // empty ctr
        }

        /// <summary>
        /// Needed for core interaction after the response has been ancknowledged
        /// </summary>
        protected internal virtual Device Device { get { return Instance?.Device; } }

        protected internal override TcpMessage getResponse(ServiceBridge io, T input, Logger logger)
        {
            // Instance is dereferenced without a null check here, unlike the Device property, so a
            // response needs a live instance.
            Device device = Instance.Device;
            // The logger is tagged with the device first, so anything logged while the reply is
            // built is filed under that device; with no device, DeviceID is null.
            logger.DeviceID = device?.DeviceID; return getResponse(io, input, device, logger);
        }

        /// <summary>
        /// Override this function if the gateway connection is type TCP,
        /// since the ServiceBridge TCP interaction is managed via the instance.
        /// </summary>
        /// <exception cref="GatewayServiceException"></exception>
        /// <seealso cref="GatewayServiceException"></seealso>
        protected internal override bool replyTcpRequest(ServiceBridge io, int? messageType, TcpHeader response)
        {
            // A transparent instance answers the device directly over TCP; otherwise the reply
            // goes through the core server. Both paths send the same message type and header, and
            // the bool result from the bridge is passed straight back.
            return Instance.Transparent ? io.replyTcpRequest(messageType, response) : io.replyCoreRequest<TcpHeader>(messageType, response);
        }

    }
}
