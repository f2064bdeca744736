/*
 * Base for gateway processes. doProcess starts the device connector on its own long-running task
 * and retries registration with the core until it succeeds, then keeps accepting TCP connections
 * on ServerPort with the Hello greeting. The connector reports each new device through
 * onConnectDevice. That method starts a GatewayInstance for the device on a separate task once
 * registred is true, and closes the device before then. The connector is taken once from the
 * DeviceConnector property in the constructor, and subclasses supply ScopeMask, Hello and that
 * property.
 */
using TorneLor.utility;
using GalviNia.account;
using GalviNia.action.gateway;
using GalviNia.device;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.common;
using GalviNia.message.tcp;
using GalviNia.service;
using Sockets.Plugin.Abstractions;

namespace GalviNia.gateway
{
    /// <summary>
    /// What a connector uses of its gateway. Covariant, so that every connector holds its gateway
    /// as IGatewayService&lt;DeviceConnector, GatewayContext&gt;.
    /// </summary>
    public interface IGatewayService<out D, out C> where D : DeviceConnector where C : GatewayContext
    {
        Logger Logger { get; }
        C Context { get; }
        GatewayAccount Account { get; }
        void onConnectDevice(Device device);
        void onDevicesChange(bool free);
    }

    public abstract class GatewayService<D, C>
        : ServiceCommunication<C, GatewayInstance<D, C>, GatewayService<D, C>>, IGatewayService<D, C>
        where D : DeviceConnector
        where C : GatewayContext
    {
        /// <summary>
        /// Pause after each failed registration; CONSECUTIVE_ERRORS_DELAY is the longer pause once
        /// more than two failures in a row have been counted.
        /// </summary>
        private const long CONNECTION_DELAY = 3000;
        public const int CONSECUTIVE_ERRORS_DELAY = 60000;

        private readonly GatewayAccount account;
        private readonly D connector;
        private readonly string filename;
        private bool registred;

        protected GatewayService(int port, string filename, C context)
            : base(4, getFilename(filename, context.Name), port, context)
        {
            this.filename = filename;
            account = new GatewayAccount();
            // Read once and kept, because a subclass may build a new connector on each read of the
            // property.
            connector = DeviceConnector;
            registred = false;
        }

        public virtual GatewayAccount Account
        {
            get { return account; }
        }

        protected internal abstract D DeviceConnector { get; }

        public virtual bool Registred
        {
            get { return registred; }
        }

        public abstract int? ScopeMask { get; }

        private static string getFilename(string gateway, string name)
        {
            return gateway + "-" + name;
        }

        public virtual Device deviceConnection(DeviceConnection connection, int maxWaiting, int maxTime)
        {
            // Delegates to the one connector stored at construction.
            return connector.deviceConnection(connection, maxWaiting, maxTime);
        }

        public virtual void onConnectDevice(Device device)
        {
            Logger logger = Logger;

            // Devices reported before registration succeeds are refused and closed with false.
            if (!registred)
            {
                logger.error("UNABLE TO SERVE DEVICE \"" + device + "\" JUST " + "CONNECTED DUE GATEWAY UNREGISTRED!", device);

                logger.error("FORCEFULLY CLOSING DEVICE CONNECTION DUE PREVIOUS ERRORS!");
                device.close(false);
            }
            else
            {
                // With no request ID and no socket the instance serves the device alone, so its
                // Working status depends on the life counter.
                var instance = new GatewayInstance<D, C>(null, null, this, device);
                System.Threading.Tasks.Task.Factory.StartNew(instance.run, System.Threading.Tasks.TaskCreationOptions.LongRunning);
            }
        }

        public virtual void onDevicesChange(bool free)
        {
        }

        public override GatewayInstance<D, C> newClientInstance(int? requestId, ITcpSocketClient socket)
        {
            return new GatewayInstance<D, C>(requestId, socket, this, null);
        }

        protected internal virtual GatewayInstance<D, C> newClientInstance()
        {
            return newClientInstance(null, null);
        }

        private bool registerThisGateway(int? state, int? status)
        {
            // The lock keeps account updates and registration requests from concurrent callers
            // from interleaving.
            lock (this)
            {
                // status and ScopeMask must be non-null, because Value on a null int? throws
                // InvalidOperationException.
                account.Status = status.Value;
                account.Hostname = null;
                account.Port = ServerPort;
                account.ScopeMask = ScopeMask.Value;

                // The registration is sent through a fresh instance that has no socket and no
                // device.
                GatewayRegistration<D, C> registration = new GatewayRegistration<D, C>(this.newClientInstance(), account, state);
                registration.putRequest();
                registred = registration.Success;

                return registred;
            }
        }

        protected internal override void doProcess(Logger logger)
        {
            logger.info("STARTING GATEWAY \"" + filename + "\"..", filename);
            // The connector takes the devices' calls on its own thread, registered or not yet.
            System.Threading.Tasks.Task.Factory.StartNew(connector.run, System.Threading.Tasks.TaskCreationOptions.LongRunning);


            EthernetBridge bridge = Ethernet;
            var nErrors = 0;
            var rc = false;

            while (!rc)
            {

                logger.info("REGISTERING GATEWAY \"" + filename + "\"..", filename);

                registred = registerThisGateway(1, 1);
                if (registred)
                {
                    logger.info("GATEWAY \"" + filename + "\" CORRECTLY REGISTRED AS #" + account.AccountID + "!", filename, account.AccountID);

                    var started = true;
                    while (started)
                    {
                        logger.debug("WAITING FOR CONNECTION..");

                        // A non-null accept result resets the error count and a null one
                        // increments it. Example: the third null in a row makes nErrors 3, so the
                        // loop sleeps CONSECUTIVE_ERRORS_DELAY before the next accept.
                        if (null != bridge.accept<GatewayService<D, C>, C, GatewayInstance<D, C>>(ServerPort, this, Hello))
                        {
                            nErrors = 0;
                        }
                        else
                        {
                            nErrors++;
                        }
                        if (nErrors > 2)
                        {
                            MonitorUtility.sleeping(CONSECUTIVE_ERRORS_DELAY);
                        }
                    }
                }
                else
                {
                    logger.error("ERRORS DURING REGISTRATION OF GATEWAY \"" + filename + "\"!", filename);

                    // Registration is retried after CONNECTION_DELAY. From the third failure in a
                    // row the check below adds CONSECUTIVE_ERRORS_DELAY, so that attempt waits for
                    // both delays.
                    MonitorUtility.sleeping(CONNECTION_DELAY);
                    registred = false;

                    nErrors++;
                }
                if (nErrors > 2)
                {
                    MonitorUtility.sleeping(CONSECUTIVE_ERRORS_DELAY);
                }
            }
        }

        public abstract override string Hello { get; }
    }

}
