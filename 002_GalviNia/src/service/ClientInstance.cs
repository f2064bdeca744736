/*
 * Serves one accepted TCP connection for a ServiceCommunication, which creates the instance,
 * registers it under a request ID and runs it on its own task. doProcess reads messages through
 * the ServiceBridge and passes each one to the subclass's getResponse. It keeps reading only while
 * every message gets a response, so an exit message, a null header or an unanswered message ends
 * the loop. Afterwards the connection is closed only if nothing was served, and an instance with a
 * request ID removes itself from the service. putDeviceHistory appends formatted lines to a
 * per-device history file while holding a FileIO lock.
 */
using TorneLor.id;
using TorneLor.io;
using TorneLor.utility;
using GalviNia.action;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.tcp;
using GalviNia.service;
using GalviNia.utility;
using StringUtility = GalviNia.utility.StringUtility;
using System;
using Sockets.Plugin.Abstractions;
using TorneLor.util;
using GalviNia.message;
using GalviNia.message.bin;

namespace GalviNia.service
{
    public abstract class ClientInstance<T, S, I> : IMonitorable where T : ServiceCommunication<S, I, T> where S : ServiceContext where I : ClientInstance<T, S, I>
    {

        /// <summary>
        /// Thirty minutes in milliseconds (30 × 60 × 1000); a serving loop that lasts at least this
        /// long is flagged three times in the log.
        /// </summary>
        private static readonly long HALF_HOUR = 1800000L;
        private readonly ServiceBridge ethernet;
        private readonly Logger logger;
        private readonly T service;
        private bool exit;
        /// <summary>
        /// Key under which the owning service stores this instance; when it is null, doProcess does
        /// not remove the instance from the service on exit.
        /// </summary>
        private int? requestID;

        public ClientInstance(int? requestID, ITcpSocketClient socket, T service)
        {
            this.requestID = requestID;
            this.service = service;
            if (service != null)
            {
                // Each client gets its own logger from the service logger's newLoggerInstance;
                // without a service, a standalone logger named after the concrete type is used.
                logger = service.Logger.newLoggerInstance();
            }
            else
            {
                logger = new Logger(2, GetType().Name);
            }
            // The bridge wraps the accepted socket and uses this instance's logger, so its output
            // lands in the same log as the serving loop.
            ethernet = new ServiceBridge(logger, socket);
            ethernet.Logger = logger;
        }


        public virtual int? RequestID
        {
            get { return requestID; }
            set { this.requestID = value; }
        }

        public virtual T Service
        {
            get { return service; }
        }

        public virtual ServiceBridge Ethernet
        {
            get { return ethernet; }
        }

        public virtual Logger Logger
        {
            get { return logger; }
        }

        public virtual bool Exit
        {
            get { return exit; }
            set { this.exit = value; }
        }


        public bool Working
        {
            get { return true; }
        }

        public bool forcefullyKill()
        {
            return true;
        }

        public virtual void incLifeCounter()
        {
        }

        /// <summary>
        /// Called by doProcess with the header and bridge when a received header carries an exit
        /// message, just before the loop ends.
        /// </summary>
        protected internal abstract void onExitMessage(TcpHeader header, EthernetBridge io);

        /// <summary>
        /// Hook that reads the next message; this base version delegates to the bridge, and a null
        /// result ends the loop in doProcess.
        /// </summary>
        protected internal virtual TcpHeader takeTcpMessage<M>(EthernetBridge io, Type messageClass) where M : TcpMessage
        {

            return io.takeTcpMessage<TcpMessage>(null);
        }

        protected internal virtual void doProcess()
        {
            try
            {
                logger.info(string.Format("THREAD ({0}) STARTED WITH REQUESTID {1} FOR SERVING \"", new object[]{logger.Filename, requestID}) + string.Format("{0}\" REQUESTS..", new object[]{ethernet.Client}), new object[]{logger.Filename, requestID, ethernet.Client});
                long milliseconds = DateTimeHelperClass.CurrentUnixTimeMillis();
                int count = 0;
                exit = false;
                // The loop also stops as soon as the bridge reports the connection closed.
                while (!exit && ethernet.Open)
                {
                    // exit is set before each read and cleared only after a message has been
                    // answered, so any other outcome ends the loop.
                    exit = true;

                    TcpHeader header = takeTcpMessage<TcpMessage>(ethernet, null);
                   
                    if (header != null)
                    {
                        if (header.ExitMessage != null)
                        {
                            logger.debug("RECEIVED EXIT MESSAGE! EXIT LOOPING..", new object[0]);
                            onExitMessage(header, ethernet);
                            exit = true;
                        }
                        else
                        {
                      
                            TcpMessage message = header.Message;
                            if (message != null)
                            {
                                IResponse response = getResponse(message);
                                if (response != null)
                                {
                                    // Only answered messages count, and the count decides below
                                    // whether the connection stays open.
                                    count++;
                                    incLifeCounter();
                                    response.takeResponse();
                                    exit = false;
                                }
                                else
                                {
                                    // For an unanswered message the header is rewritten as a
                                    // generic message of type 64, and because exit is still true
                                    // the loop ends.
                                    header.MessageType = 64;
                                    header.Message = new TcpGenericMessage();
                                }
                            }
                        }
                    }
                }
                milliseconds = DateTimeHelperClass.CurrentUnixTimeMillis() - milliseconds;
                // If no request was served (for example, the first read returned null), the
                // connection is closed here; otherwise it is left open.
                if (count <= 0)
                {
                    logger.error(string.Format("ASSERVED ZERO-REQUEST IN {0}! WHY THIS? FORCEFULLY CLOSED CONNECTION!", new object[]{DateUtility.formatMilliseconds(milliseconds)}), new object[]{DateUtility.formatMilliseconds(milliseconds)});
                    ethernet.close();
                }
                else
                {
                    logger.info(string.Format("ASSERVED {0} REQUESTS IN {1}. LEAVE CONNECTION OPENED FOR FUTHER USAGE..", new object[]{count, DateUtility.formatMilliseconds(milliseconds)}), new object[]{count, DateUtility.formatMilliseconds(milliseconds)});
                }
                if (milliseconds >= HALF_HOUR)
                {
                    logger.error("WOOOOOOW! IT'S AMAZING TIME, PLEASE REVIEW YOUR CONFIGURATIONS!", new object[0]);
                    logger.error("WOOOOOOW! IT'S AMAZING TIME, PLEASE REVIEW YOUR CONFIGURATIONS!", new object[0]);
                    logger.error("WOOOOOOW! IT'S AMAZING TIME, PLEASE REVIEW YOUR CONFIGURATIONS!", new object[0]);
                }
                return;
            }
            catch (Exception e)
            {
                logger.exception(e);
                logger.error(string.Format("OPS! EXCEPTION DURING PROCESS \"{0}\"", new object[]{e.Message}), new object[]{e.Message});
                return;
            }
            finally
            {
                // Runs on every exit path, including exceptions, so the slot this instance took in
                // the service's client map is freed.
                if (requestID.HasValue)
                {
                    service.removeClientInstance(requestID);
                }
            }
        }

        protected internal abstract GalviNia.action.IResponse getResponse(TcpMessage message);

        public abstract void run();

        /// <summary>
        /// Appends one line, built by StringUtility.format from message and args, to the history
        /// file chosen by device ID and the current local time. The FileIO is locked with this
        /// instance as owner. If the lock fails the line is dropped and an error is logged;
        /// exceptions while writing are swallowed.
        /// </summary>
        public virtual void putDeviceHistory(int deviceID, string message, params object[] args)
        {
            FileIO io = null;
            DateTime now = DateTime.Now;
            AFile file = FileSystem.getDeviceHistory(deviceID, now);
            try
            {
                io = FileSystem.Instance.get(file);
                if (!io.@lock(this))
                {
                    logger.error(string.Format("UNABLE TO LOCK \"{0}\" DEVICE HISTORY!", new object[]{file}), new object[]{file});
                    return;
                }
                string text = StringUtility.format(message, args);
                io.putln(text);
            }
            catch (Exception)
            {
            }
            finally
            {
                // io is null only when getting the FileIO failed, and then there is nothing to
                // unlock.
                if (io != null)
                {
                    if (!io.unlock(this))
                    {
                        logger.error(string.Format("UNABLE TO UNLOCK \"{0}\" DEVICE HISTORY!", new object[]{file}), new object[]{file});
                    }
                }
            }
            FileIO.disposeAll(io);
        }

    }
}
