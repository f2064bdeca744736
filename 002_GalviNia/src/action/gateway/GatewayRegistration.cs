using GalviNia.account;
using GalviNia.device;
using GalviNia.gateway;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.service;

namespace GalviNia.action.gateway
{
    /// <summary>
    /// Manages the general request from a device to match an account.
    /// 
    /// This must be called immediately after connecting - the logon request on core will fail if it fails.
    /// (whereas the client will just reconnect until successful, it is best to not bother core if unnecessary).
    /// </summary>
    public class GatewayRegistration<D, C> : GatewayRequest<D, C> where D : DeviceConnector where C : GatewayContext
    {

        /// <summary>
        /// Both values are fixed at construction, so a registration object is tied to one account
        /// and one state.
        /// </summary>
        private readonly Account account;
        private readonly int? state;

        /// <summary>
        /// Stays false until putRequest runs, so Success reads false both before the attempt and
        /// after a failed one.
        /// </summary>
        private bool success;

        /// <summary>
        /// Required parameters.
        /// </summary>
        /// <param name="instance">The instance to get the device from.</param>
        /// <param name="account">The account to register the device to</param>
        /// <param name="state">The device's current state (RobotState.state)</param>
        public GatewayRegistration(GatewayInstance<D, C> instance, Account account, int? state)
            : base(instance)
        {
            this.account = account;
            this.state = state;
        }

        /// <summary>
        /// Whether the registration was successful.
        /// </summary>
        public virtual bool Success { get { return success; } }

        /// <exception cref="GatewayServiceException"></exception>
        /// <seealso cref="GalviNia.service.ServiceContext.CoreHostname"></seealso>
        /// <seealso cref="GalviNia.service.ServiceContext.CorePort"></seealso>
        /// <seealso cref="GatewayServiceException"></seealso>
        protected internal override void putRequest(ServiceBridge io, Device device, Logger logger)
        {
            // The host and port are read only to log where the registration goes; putRegistration
            // is called without them.
            string host = ServiceContext.CoreHostname;
            int port = ServiceContext.CorePort;

            logger.debug("SENDING REGISTRATION ACTION TO CORE " + host + ":" + port + "..", host, port);

            // The result is kept in a field so callers can check Success after the request has
            // run.
            success = putRegistration(account, state);

            if (success)
            {
                logger.debug("REGISTRATION SUCCESS FOR ACCOUNT  \"" + account + "\"", account);
            }
            else
            {
                // A failed registration is only logged here; no exception is raised from this
                // method, so callers must check Success.
                logger.error("ERRORS DURING REGISTRATING ACCOUNT \"" + account + "\"", account);
            }
        }

    }
}
