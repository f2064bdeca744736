/*
 * Streams a list of text messages over a MessageBridge, either as the sender (replyStreaming) or
 * as the receiver (takeStreaming). The sender first answers the request with an item-streaming
 * flag. It then puts each item as its own packet and finishes with a closing request that it sends
 * and waits on for an acknowledgement. The receiver takes packets until a closing packet arrives,
 * acknowledges it, and passes each streamed item to a listener. Retry and rejection limits stop
 * the receiver if it gets nothing useful or keeps having items refused. Both sides run
 * synchronously on the caller's thread.
 */
using GalviNia.logger;
using GalviNia.message.txt;
using System;
using System.Collections.Generic;

namespace GalviNia.io
{
    public class TxtStreamingBridge<C> where C : ChannelIO
    {
        /// <summary>
        /// The three flags are distinct powers of two and mark the packet's role: an item, a
        /// closing request, or a direct closing reply.
        /// </summary>
        private const int FLAG_ITEM_STREAMING = 2;
        private const int FLAG_STREAMING_CLOSING_REQUEST = 4;
        private const int FLAG_STREAMING_CLOSING = 8;

        private readonly MessageBridge<C> bridge;
        private readonly Logger logger;
        /// <summary>
        /// Sets how many listener rejections takeStreaming tolerates; each call copies the value
        /// when it starts.
        /// </summary>
        private int maxPacketMismatching;

        public TxtStreamingBridge(MessageBridge<C> bridge, Logger logger)
        {
            this.bridge = bridge;
            this.logger = logger;
            this.maxPacketMismatching = 5;
        }

        public virtual int MaxPacketMismatching
        {
            set => this.maxPacketMismatching = value;
            get => maxPacketMismatching;
        }


        /// <summary>
        /// Returns true only if the closing acknowledgement arrives with ResponseSuccess, or if an
        /// empty list is answered with a plain closing reply. A failed put for a single item is
        /// only logged and does not change the result.
        /// </summary>
        public virtual bool replyStreaming<M>(TxtHeader request, IList<M> list, Type messageClass) where M : GalviNia.message.txt.TxtMessage
        {
            M message;
            bool isCorrect = false;

            string messageClassName = getClassName(messageClass);

            // A null list is handled the same as an empty one and goes to the closing-only reply
            // below.
            if (list != null && list.Count > 0)
            {
                logger.info("REPLYING {0}-SYNC WITH STREAMING MESSAGE DUE {1} USERS FOUND..", messageClassName, list.Count);

                /* ANSWER CLIENT */
                bool okReply = bridge.replyTxtRequest(FLAG_ITEM_STREAMING, request);
                if (!okReply)
                {
                    logger.error("ERRORS REPLYING %s-SYNC REQUEST.", messageClassName);
                }
                else
                {
                    // progressive goes up only for non-null items, while total is the full list
                    // count. With three items where the middle one is null, the wrappers are
                    // numbered 1/3 and 2/3.
                    int progressive = 1;
                    int total = list.Count;

                    /* ITEM STREAMING */
                    foreach (var itemObj in list)
                    {
                        // The loop stops at the first sign that the channel has closed, and the
                        // check after the loop then returns false.
                        if (!bridge.Open)
                            break;

                        message = itemObj;
                        if (message != null)
                        {
                            setProgress(message, progressive, total);

                            logger.info("STREAMING {0}/{1} DATA..", progressive++, total);
                            TxtHeader itemPacket = this.bridge.newTxtRequest(FLAG_ITEM_STREAMING, message);
                            bool okPut = this.bridge.putTxtMessage(itemPacket);
                            if (!okPut)
                            {
                                logger.error("ERRORS STREAMING DATA \"{0}\".", message);
                            }
                        }
                    }

                    /* CLIENT ALREADY DISCONNECTED */
                    if (!bridge.Open)
                    {
                        logger.error("ABORTING STREAMING DUE COMMUNICATION ALREADY CLOSED!");
                        return false;
                    }

                    /* STREAMING CLOSING */
                    logger.info("SENDING STREAMING-CLOSING CONFIRMATION..");

                    try
                    {
                        // A fresh, empty instance of messageClass carries the closing request. If
                        // it cannot be created, message becomes default(M), and setProgress leaves
                        // it unchanged because a null value is not a TxtWrapper.
                        message = (M) Activator.CreateInstance(messageClass);
                    }
                    catch (Exception e)
                    {
                        LoggingException.exception(e);
                        message = default(M);
                    }

                    setProgress(message, total, total); // CLOSING ACK WITH 100%..

                    TxtHeader packet = this.bridge.newTxtRequest(FLAG_STREAMING_CLOSING_REQUEST, message);
                    // The sender blocks here for the receiver's acknowledgement. A null or
                    // unsuccessful reply leaves the result false.
                    TxtHeader ackPacket = this.bridge.putTxtRequest<M>(packet, null);
                    if (ackPacket == null || !ackPacket.ResponseSuccess)
                    {
                        logger.error("RECEIVED MISMATCHED CLOSING CONFIRMATION!");
                    }
                    else
                    {
                        isCorrect = true;
                        logger.info("CLOSING CONFIRMATION CORRECTLY RECEIVED.");
                    }
                }
            }
            else
            {
                logger.info("REPLYING %s-SYNC WITH NO-STREAMING MESSAGE DUE NO-ITEMS FOUND..", messageClassName);

                bool okReply = bridge.replyTxtRequest(FLAG_STREAMING_CLOSING, request);
                if (!okReply)
                {
                    logger.error("ERRORS REPLYING %s-SYNC REQUEST.", messageClassName);
                }
                else
                {
                    isCorrect = true;
                }
            }

            return isCorrect;
        }

        /// <summary>
        /// Receives packets until a closing packet is acknowledged, then returns true. It returns
        /// false after notifying the listener if the closing reply fails or either counter runs
        /// out.
        /// </summary>
        public virtual bool takeStreaming<M>(IStreamingListener<M> listener, Type messageType) where M : GalviNia.message.txt.TxtMessage
        {
            TxtHeader packetRequest = null;
            M messageResponse;
            messageResponse = default(M);
            bool isStremingEndReceived = false;

            // Allows ten null or unrecognised packets. Valid packets do not reset this count.
            int maxCountdown = 10;

            var maxQuitMismatchingCountdown = this.maxPacketMismatching;

            // The loop also stops if the bridge is no longer open.
            while (maxCountdown >= 0 && (isStremingEndReceived != true && bridge.Open))
            {
                packetRequest = this.bridge.takeTxtMessage<M>(messageType);
                if (packetRequest != null && packetRequest.ResponseClosing)
                {
                    if (!bridge.replyTxtRequest(FLAG_STREAMING_CLOSING, packetRequest))
                    {
                        logger.error("ERRORS REPLYING INSTALLATION STREAMING-CLOSING");
                        listener.onError();
                        return false;
                    }

                    logger.info("SUCCESSFULLY REPLIED INSTALLATION STREAMING-CLOSING.");
                    isStremingEndReceived = true;
                }
                else if (packetRequest != null && packetRequest.ResponseStreaming)
                {
                    messageResponse = packetRequest.getContent<M>();
                    logProgress(messageResponse);

                    bool okPackage = listener.onMessageStreaming(messageResponse);
                    if (!okPackage)
                    {
                        logger.error("RECOGNIZED ALREADY EXISTING PROGRESSIVE SAME-COUNTDOWN %s!", maxQuitMismatchingCountdown--);
                        // Each time the listener returns false, the count goes down by one. With
                        // the default of 5, the sixth rejection brings it to -1 and ends
                        // streaming.
                        if (maxQuitMismatchingCountdown < 0)
                        {
                            logger.error("ABORT STREAMING DUE MAX-SAME-COUNTDOWN RECOGNIZED!");
                            listener.onError();
                            return false;
                        }
                    }
                }
                else
                {
                    // Post-decrement: the first ten misses take the count from 10 down to 0 and
                    // are only logged. The eleventh miss finds 0 and aborts.
                    if (maxCountdown-- > 0)
                    {
                        if (packetRequest == null)
                        {
                            logger.error("UNRECEIVED STREAMING MESSAGE FOUND, REMAINING COUNTDOWN #%s..", maxCountdown);
                        }
                        else
                        {
                            logger.error("MISMATCHED STREAMING MESSAGE FOUND, REMAINING COUNTDOWN #%s..", maxCountdown);
                        }
                    }
                    else
                    {
                        logger.error("FORCEFULLY EXIT DUE MAX MISMATCHED STREAMING COUNTDOWN RAISED!");
                        listener.onError();
                        return false;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Builds a TxtWrapper that holds a value and its ID; progress fields are filled in later
        /// by setProgress.
        /// </summary>
        public virtual TxtWrapper getWrappedValue(int? valueID, object value)
        {
            TxtWrapper wrapper = new TxtWrapper();
            wrapper.ValueID = valueID;
            wrapper.Value = value;

            return wrapper;
        }

        /// <summary>
        /// Only TxtWrapper messages get progress and size; any other message type is sent without
        /// them.
        /// </summary>
        private void setProgress(TxtMessage message, int progressive, int size)
        {
            if (message is TxtWrapper)
            {
                TxtWrapper wrapper = (TxtWrapper) message;
                wrapper.Progressive = progressive;
                wrapper.Size = size;
            }
        }

        private void logProgress(TxtMessage message)
        {
            if (message is TxtUser)
            {
                logger.debug("STREAMING ITEM %s/%s RECEIVED.", ((TxtUser)message).Username, ((TxtUser)message).Username);
            }
            else if (message is TxtWrapper)
            {
                logger.debug("STREAMING ITEM %s/%s RECEIVED.", ((TxtWrapper)message).Progressive, ((TxtWrapper)message).Size);
            }
        }

        /// <summary>
        /// A null type gives an empty string, so log messages still format.
        /// </summary>
        private string getClassName(Type clazz)
        {
            string clazzName = "";
            if (clazz != null)
            {
                clazzName = clazz.FullName;
            }

            return clazzName;
        }

    }
}
