/*
 * Serves one gateway session, either for a device handed over by the connector or for a TCP
 * request with no device. run sends a link request announcing the device and then runs the base
 * class's command loop. Afterwards it disposes and closes the device, sends the closing link
 * request, sends an exit request to the core over the Ethernet bridge and writes the session to
 * the device history. The Device setter keeps the logger's device ID and the bridge's device
 * account in step with the current device. Working judges liveness from incLifeCounter calls.
 */
using System;
using TorneLor.utility;
using GalviNia.account;
using GalviNia.action;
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
    public class GatewayInstance<D, C>
        : ClientInstance<GatewayService<D, C>, C, GatewayInstance<D, C>>
        where D : DeviceConnector
        where C : GatewayContext
    {
        /// <summary>
        /// Idle limit for Working in milliseconds, as compared with CurrentUnixTimeMillis:
        /// 1,800,000 ms is 30 minutes.
        /// </summary>
        private const int MAX_NOT_WORKING_TIME = 1800000;

        private Device device;
        private int lastCheckedLifeCounter;
        private long lastWorkingTime;
        private int lifeCounter;
        private bool transparent;

        public GatewayInstance(int? requestID, ITcpSocketClient socket, GatewayService<D, C> service, Device device)
            : base(requestID, socket, service)
        {
            // Assigning through the property rather than the field also updates the logger and the
            // bridge's device account.
            Device = device;

            transparent = false;
        }

        public virtual GatewayAccount GatewayAccount
        {
            get { return Service.Account; }
        }

        public virtual int DeviceID
        {
            get
            {
                // -1 stands for no device or no device ID; putDeviceHistory below skips history
                // writes for it.
                var @out = -1;
                if (hasDevice())
                {
                    @out = device.DeviceID.Value;
                }
                return @out;
            }
        }

        public virtual Device Device
        {
            get { return device; }
            set
            {
                device = value;
                {
                    // A null device, or one without Whois, clears the logger's device ID.
                    int? deviceID = null;
                    if (device != null)
                    {
                        device.Logger = Logger;
                        if (device.Whois != null)
                        {
                            deviceID = device.Whois.DeviceID;
                        }
                    }
                    Logger.DeviceID = deviceID;
                }
                {
                    var bridge = Ethernet;
                    if (bridge != null)
                    {
                        DeviceAccount account = null;
                        if (value != null)
                        {
                            Logger.debug("POPULATING DEVICE ACCOUNT ON SERVICE-BRIDGE");

                            // Prefers the device's own account and builds one from Whois only when
                            // that is missing. Assigning null, as run does at its end, passes a
                            // null account to the bridge.
                            account = value.Account;
                            if ((account == null) && (value.Whois != null))
                            {
                                Logger.debug("POPULATING DEVICE ACCOUNT FROM BIRTH");

                                account = new DeviceAccount();
                                account.populate(value.Whois);
                            }
                            else if (value.Whois == null)
                            {
                                Logger.debug("UNABLE TO POPULATE DEVICE ACCOUNT CAUSE BIRTH IS NULL");
                            }
                        }
                        bridge.populateDeviceAccount(account);
                    }
                }
            }
        }

        public virtual bool Transparent
        {
            get { return transparent; }
            set { transparent = value; }
        }

        public bool Working
        {
            get
            {
                // An instance with a request ID always counts as working. Otherwise it is working
                // if incLifeCounter has advanced since the last check, or if less than
                // MAX_NOT_WORKING_TIME has passed since it last did. Example: 31 minutes without
                // an increment gives false.
                var rc = RequestID != null;
                if (!rc)
                {
                    var now = DateTimeHelperClass.CurrentUnixTimeMillis();

                    rc = (lifeCounter - lastCheckedLifeCounter) > 0;
                    if (!rc)
                    {
                        rc = (now - lastWorkingTime) <= MAX_NOT_WORKING_TIME;
                    }
                    else
                    {
                        // Only an observed advance moves the reference time and counter, so the
                        // 30-minute window restarts only when the counter has moved.
                        lastWorkingTime = now;
                        lastCheckedLifeCounter = lifeCounter;
                    }
                }
                return rc;
            }
        }

        protected internal override TcpHeader takeTcpMessage<M>(EthernetBridge io, System.Type messageClass)
        {
            // In transparent mode raw TCP requests are read; otherwise messages come through the
            // core request path.
            if (transparent)
            {
                return io.takeTcpRequest<TcpMessage>(messageClass);
            }
            return io.takeCoreRequest<TcpMessage>(messageClass);
        }

        public virtual bool hasDevice()
        {
            Device check = device;
            // Reads the field once into a local, so both checks see the same device even if Device
            // is reassigned meanwhile.
            return (check != null) && (check.DeviceID != null);
        }

        public virtual void putDeviceHistory(string message, params object[] args)
        {
            var nDeviceID = DeviceID;
            if (nDeviceID < 0)
            {
                return;
            }

            putDeviceHistory(nDeviceID, message, args);
        }

        public override void incLifeCounter()
        {
            lifeCounter++;
        }

        public override void run()
        {
            Logger logger = Logger;
            EthernetBridge bridge = Ethernet;
            var startTime = DateTimeHelperClass.CurrentUnixTimeMillis();

            // Resets liveness tracking so that Working measures from the start of this session.
            lastWorkingTime = DateTimeHelperClass.CurrentUnixTimeMillis();
            lastCheckedLifeCounter = 0;
            lifeCounter = 0;

            // Captured once, so that the closing link request further down is sent only when an
            // opening one was sent.
            var deviceIsOk = this.device != null;
            try
            {
                var rc = false;

                if (deviceIsOk)
                {
                    putDeviceHistory("TRY ON " + DateTime.Now + " DEVICE \"" + device + "\" CONNECTED HAS TIME " + device.BirthTime, DateTime.Now, device, device.BirthTime);
                    putDeviceHistory("USING %s", device.Description);

                    // The link request with true announces the device, and the command loop starts
                    // only if it succeeds.
                    GatewayDeviceLink<D, C> link = new GatewayDeviceLink<D, C>(this, true);
                    link.putRequest();

                    logger.debug("DEVICE \"" + device + "\" CORRECTLY REGISTRED! START DEVICE" + " SLAVE MODE, READY TO RECEIVE COMMAND..", device);
                    rc = link.Success;
                }
                else
                {
                    logger.debug("START GATEWAYINSTANCE WITHOUT DEVICE ISTANTIATED..");

                    // Without a device there is nothing to register, so the command loop runs at
                    // once.
                    rc = true;
                }
                if (rc)
                {
                    doProcess();
                    logger.debug("DEVICE \"" + device + "\" FINISH COMMANDS DEVICE SLAVE MODE!", device);
                }
                else
                {
                    logger.error("ERRORS DURING REGISTRATION OF DEVICE \"" + device + "\" DUE COMMAND FAILURE!", device);
                }
            }
            catch (Exception e)
            {
                logger.exception(e);
                logger.error("ERRORS DURING GATEWAY COMMUNICATION PROCESS!");
            }
            finally
            {
                // Disposal runs even after an exception in registration or in the command loop.
                if (device == null)
                {
                    logger.error("UNABLE TO DISPOSE DEVICE-RESOURCE DUE DEVICE IS UNDEFINED!");
                }
                else
                {
                    logger.info("DISPOSING DEVICE-RESOURCE.");
                    device.dispose();
                }
            }
            try
            {
                logger.debug("GATEWAY-INSTANCE EXIT ROUTINE STARTED OF DEVICE " + device + " " + "..", device);

                // A device still open here was not closed through onExitMessage, so it is closed
                // with false.
                if ((device != null) && (device.Open))
                {
                    logger.error("FORCEFULLY CLOSING DEVICE CONNECTION DUE PREVIOUS ERRORS!");
                    device.close(false);
                }
                if (deviceIsOk)
                {
                    // Paired with the opening link request; this one is sent with false.
                    GatewayDeviceLink<D, C> link = new GatewayDeviceLink<D, C>(this, false);
                    link.putRequest();
                }

                // A null bridge throws here and is caught below, so the timing and history steps
                // still run.
                logger.debug(bridge.putExitRequest(), "PUT EXIT REQUEST TO CORE");
                logger.debug(bridge.close(), "CLOSE CORE COMMUNICATION");
            }
            catch (Exception e)
            {
                logger.exception(e);
                logger.error("ERRORS CLOSING GATEWAY COMMUNICATION PROCESS!");
            }

            // startTime now holds the session length in milliseconds.
            startTime = DateTimeHelperClass.CurrentUnixTimeMillis() - startTime;

            logger.info("DEVICE \"" + device + "\" CONNECTION TIME " + DateUtility.formatMilliseconds(startTime), device, DateUtility.formatMilliseconds(startTime));

            this.putDeviceHistory("LEAVE " + ((device == null) ? "UNKNOWN" : device.Description), (device == null) ? "UNKNOWN" : device.Description);
            this.putDeviceHistory(((device != null) && device.Exit ? "SUCCESS" : "FAILURE") + " ON " + DateTime.Now + " DEVICE \"" + device + "\" DISCONNECTED " + "AFTER " + DateUtility.formatMilliseconds(startTime) + " TIME", (device != null) && device.Exit ? "SUCCESS" : "FAILURE", DateTime.Now, device, DateUtility.formatMilliseconds(startTime));
            this.putDeviceHistory("", new object[0]);
            this.putDeviceHistory("", new object[0]);

            if (device?.DeviceID != null)
            {
                // Removes the device's import index once the session is over.
                FileSystem.popImportIndex(device.DeviceID, true);
                logger.debug("DELETED IMPORT.INDEX FOR DEVICEID " + device.DeviceID, device.DeviceID);
            }

            // Through the setter this clears the logger's device ID and hands a null account to
            // the bridge.
            Device = null;
        }

        protected internal override IResponse getResponse(TcpMessage message)
        {
            return null;
        }

        protected internal override void onExitMessage(TcpHeader header, EthernetBridge io)
        {
            Logger logger = Logger;

            if ((device != null) && (device.Open))
            {
                logger.debug("RECEIVED EXIT MESSAGE, CLOSING DEVICE \"" + device + "\" CONNECTION USING RIGHT WAY..", device);

                // An exit message from the core closes an open device with true, the way the log
                // calls right; run's forced close uses false.
                device.close(true);
            }
        }

        public bool forcefullyKill()
        {
            // Only sets the Exit flag and always reports true.
            Exit = true;
            return true;
        }
    }

}
