using GalviNia.device;
using GalviNia.gateway;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.service;

namespace GalviNia.action.gateway
{
    /// <summary>
    /// An abstract request object for the gateway service, to simplify tcp logging and
    /// protection against erroneous stream interactions (since they are asynchronous).
    /// </summary>
    public abstract class GatewayRequest<D, C> : ActionRequest<GatewayInstance<D, C>, GatewayService<D, C>, C> where D : DeviceConnector where C : GatewayContext
    {

        /// <summary>
        /// The type of operation being handled
        /// </summary>
        /// <param name="io">The service bridge to core.</param>
        /// <param name="device">The device that connected.</param>
        /// <exception cref="GatewayServiceException"></exception>
        protected internal abstract void putRequest(ServiceBridge io, Device device, Logger logger);

        /// <summary>
        /// Mandatory settings.
        /// </summary>
        /// <param name="instance">The connection instance</param>
        public GatewayRequest(GatewayInstance<D, C> instance)
            : base(instance)
        {
            // empty ctr
        }

        /// <summary>
        /// Every subclass request goes through here, which tags the logger with the device before
        /// the device-specific overload runs.
        /// </summary>
        protected internal override void putRequest(ServiceBridge io, Logger logger)
        {
            Device device = Instance.Device;
            // The DeviceID is set before delegating so that everything the subclass logs carries
            // the device identity; it becomes null when no device is attached.
            logger.DeviceID = device?.DeviceID; putRequest(io, device, logger);
        }

    }
}
