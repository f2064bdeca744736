/*
 * Streams remote log entries from the core to a listener, reconnecting until stopped. execute is
 * overridden, so the base register-then-doProcess path is bypassed. Each pass of logging registers
 * a freshly built LoggerAccount and sends one TcpLogging request carrying the filter masks, device
 * id and file date. It then hands every received TcpLogging message to the listener until Exit is
 * set or the bridge closes. After each pass the bridge is closed and, unless Exit is set, the loop
 * waits RESTART_DELAY (3000 ms) before reconnecting.
 */
using System;

using ApplicationContext = GalviNia.application.ApplicationContext;
using EthernetBridge = GalviNia.io.ethernet.EthernetBridge;
using Logger = GalviNia.logger.Logger;
using GalviNia.message;
using GalviNia.message.tcp;
using GalviNia.account;
using TorneLor.utility;
using GalviNia.service;

namespace GalviNia.action.application
{

    public class ApplicationLogger : ApplicationAction<LoggerAccount>
    {

        private readonly int categoryMask;
        private readonly int deviceID;
        private readonly DateTime fileDate;
        private readonly IApplicationLoggerListener listener;
        private readonly int scopeMask;
        private readonly int sourceMask;
        private bool exit;

        public ApplicationLogger(ApplicationContext context, IApplicationLoggerListener listener, int sourceMask, int categoryMask, int scopeMask, int deviceID, DateTime fileDate)
            : base(context)
        {
            // a listener is needed
            if (listener == null)
            {
                // Null is rejected here because every branch of logging calls the listener without
                // checking it.
                throw new System.InvalidOperationException("PLEASE SPECIFY A VALID IApplicationLoggerListener OR USE A ConsoleLoggerListener INSTEAD OF!");
            }
            this.deviceID = deviceID;
            this.fileDate = fileDate;
            this.sourceMask = sourceMask;
            this.categoryMask = categoryMask;
            this.scopeMask = scopeMask;
            this.listener = listener;
            exit = false;
        }

        /// <summary>
        /// Built anew on every call, so each reconnection in logging registers with the masks
        /// captured at construction. deviceID and fileDate are not part of the account and travel
        /// only in the TcpLogging request.
        /// </summary>
        protected internal override LoggerAccount Account
        {
            get
            {
                LoggerAccount account = new LoggerAccount();
                account.CategoryMask = categoryMask;
                account.SourceMask = sourceMask;
                account.ScopeMask = scopeMask;

                return account;
            }

        }

        /// <summary>
        /// Setting this to true stops logging. The outer loop checks it before each reconnection
        /// and before the restart delay, and the inner receive loop checks it after each
        /// takeTcpMessage call returns.
        /// </summary>
        public virtual bool Exit
        {
            get
            {
                return exit;
            }
            set
            {
                this.exit = value;
            }
        }

        private void logging(Logger logger)
        {
            string logHostname = ServiceContext.CoreHostname;
            int logPort = ServiceContext.CorePort;
            while (!exit)
            {
                LoggerAccount account = Account;
                bool success = putRegistration(account, 1, true);

                if (success)
                {
                    logger.debug(string.Format("CONNECTION SUCCESS ON CORE {0}:{1} WITH ACCOUNT \"{2}\"..", new object[] { logHostname, logPort, account }), logHostname, logPort, account);
                    listener.onConnectionSuccess(logHostname, logPort, account);

                    EthernetBridge io = Ethernet;
                    try
                    {
                        TcpLogging content = new TcpLogging();
                        content.CategoryMask = categoryMask;
                        content.DeviceID = deviceID;
                        content.FileDate = fileDate;
                        content.SourceMask = sourceMask;

                        // The content carries the source and category masks plus the device id and
                        // file date; scopeMask reaches the core only through the registered
                        // account.
                        TcpHeader header = io.newTcpRequest(1, content);
                        TcpHeader response = io.putTcpRequest<TcpMessage>(header, null);

                        if (response != null)
                        {
                            logger.debug("LOGGING MESSAGE CORRECTLY RECEIVED..");
                            listener.onLoggingMessageSuccess(header, response);
                            // The listener hears of the accepted logging request, and the exit
                            // request is sent, before the receive loop starts.
                            putExitRequest();

                            while ((!exit) && io.Open)
                            {
                                // The timeout is set to 0 before every receive. A null result is
                                // skipped and the loop simply tries again while the bridge stays
                                // open and Exit is false.
                                io.Timeout = 0;
                                response = io.takeTcpMessage<TcpLogging>(typeof(TcpLogging));
                                if (response != null)
                                {
                                    TcpLogging message = response.getContent<TcpLogging>();
                                    listener.onDataArrives(response, message);
                                }
                            }
                        }
                        else
                        {
                            logger.error(string.Format("UNABLE TO SEND \"{0}\" LOGGING MESSAGE..", new object[] { header }), header);
                            listener.onLoggingMessageFailure(header);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from sending or receiving ends only the current pass: it is
                        // reported to the listener, the bridge is closed below, and the outer loop
                        // reconnects unless Exit is set.
                        logger.exception(ex);
                        logger.error(string.Format("EXCEPTION DURING LISTENING MESSAGE DUE CAUSE \"{0}\"..", new object[] { ex.Message }), ex.Message);
                        listener.onException(ex.Message);
                    }
                    io.close();
                }
                else
                {
                    logger.error(string.Format("CONNECTION FAILURE ON CORE {0}:{1}..", new object[] { logHostname, logPort }), logHostname, logPort);
                    listener.onConnectionFailure(logHostname, logPort);
                    if (Ethernet.Open)
                    {
                        Ethernet.close();
                    }
                }

                // wait until core is down
                try
                {
                    // The delay is skipped when Exit is already set, so the loop ends at once. An
                    // exception raised while sleeping is logged and the loop carries on.
                    if (!exit)
                    {
                        MonitorUtility.sleeping(RESTART_DELAY);
                    }
                }
                catch (Exception ex)
                {
                    logger.exception(ex);
                }
            }
        }

        /// <summary>
        /// Replaces the base lifecycle, so neither the base registration step nor the Errors flag
        /// is touched here. Anything escaping logging is logged and ends execution with no further
        /// restart.
        /// </summary>
        public override void execute()
        {
            Logger logger = Logger;
            try
            {
                logging(logger);
            }
            catch (Exception ex)
            {
                logger.exception(ex);
                logger.error("ERRORS DURING DISPATCHING LOGGING EVENTS AT REMOTE LOGGER DUE PREVIOUS ERRORS!");
            }
        }

        /// <summary>
        /// Not reached through the shown code path because execute is overridden; it only satisfies
        /// the abstract member.
        /// </summary>
        protected internal override bool doProcess(EthernetBridge io, LoggerAccount account, Logger logger)
        {
            return true;
        }
    }
}
