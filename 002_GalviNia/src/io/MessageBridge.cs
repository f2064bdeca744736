/*
 * Connects a device channel to the message layer. It builds TCP, binary, SMS and text headers,
 * encodes them into STX/ETX-framed output on the channel, and decodes incoming frames back into
 * headers. Outgoing requests get IDs from a static, locked counter, and a reply carries the
 * negated ID, which putRequest uses to pair a response with its request after checking the message
 * class. putRequest and takeMessage both lock on the bridge, so a thread reading through
 * takeMessage waits while another thread is in the middle of a request/response exchange. The
 * account given to populateAccount supplies device ID and MAC to binary headers and can switch the
 * message utility that every encode and decode uses. ServiceContext flags choose between Base128
 * bytes, native binary and SMS conversion.
 */
using TorneLor.utility;
using GalviNia.account;
using GalviNia.encode;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.message.id;
using GalviNia.message.sms;
using GalviNia.message.tcp;
using GalviNia.message.txt;
using GalviNia.service;
using GalviNia.utility;
using System;
using System.Threading;

namespace GalviNia.io
{
	/// <summary>
	/// Subclasses supply the channel type C and the statistics type. All message work goes through
	/// the single channel passed to the constructor.
	/// </summary>
	public abstract class MessageBridge<C> : IDeviceBridge, ILoggable, IDisposable where C : ChannelIO
	{
        /**
        * Constant used as STX after <i>Base64</i> encoding.
        */
        public static readonly byte STX = 0x02;

        /**
        * Constant used as ETX after <i>Base64</i> encoding.
        */
        public static readonly byte ETX = 0x03;

        /**
        * {@link #STX_CHAR}
        */
        public static readonly char STX_CHAR = (char)STX;

        /**
        * {@link #ETX_CHAR}
        */
        public static readonly char ETX_CHAR = (char)ETX;

		/// <summary>
		/// Attempt limit for takeRequest, which uses this constant directly, and the starting value
		/// of MaxRetries, which limits putRequest.
		/// </summary>
		public const int MAX_RETRIES = 4;
		/// <summary>
		/// Number of wrong-class or wrong-ID responses putRequest tolerates in one call before it
		/// closes the bridge.
		/// </summary>
		public const int MAX_MISMATCHINGS = 10;
		/// <summary>
		/// Default for Timeout. Every read passes it through getTimeout, so the
		/// ServiceContext.WithoutTimeout flag can override it.
		/// </summary>
		public const int TIMEOUT = 3123;

	    /**
	     * {@link #DUMMY_CHARACTERS}
	     */
	    public const int DUMMY_CHARACTERS = 3;

		/**
		 * ID employed to track the outgoing request.
		 */
		private static int REQUESTID = 0;

		/// <summary>
		/// The one channel for all reads, writes, statistics and logging. Disposing the bridge does
		/// not replace it.
		/// </summary>
		private readonly C communication;

		/// <summary>
		/// Supplies the encoder or decoder for a header type together with the current message
		/// utility.
		/// </summary>
		private readonly EncodingFactory factory;

		/// <summary>
		/// Copied into every TCP header as AccountID. Nothing shown here assigns it, so it stays
		/// null.
		/// </summary>
		private int?  accountID = null;

		/// <summary>
		/// Account from populateAccount. populateBinHeader reads it, and dispose/Dispose clear it.
		/// </summary>
		private DeviceAccount device;

		/**
		 * Number of retries to send message.
		 */
		private int maxRetries;

		/**
		 * Utility to translate Base128/ GSM 7-bit messages.
		 */
		private IMessageUtility messageUtility;

	    /// <summary>
	    /// Recreated by startStatistics and shared with the channel, so the bridge and channel
	    /// counters always land in the same object.
	    /// </summary>
	    private BridgeStatistics statistics;

		/**
		 * Constructor for child classes
		 */
		public MessageBridge(C channel)
		{
			// The base timeout is set before anything else, so reads are bounded even if a
			// subclass never changes Timeout.
			Timeout = TIMEOUT;
			maxRetries = MAX_RETRIES;
			communication = channel;
            factory = new EncodingFactory();
		    messageUtility = MessageUtilityFactory.DefaultMessageUtility;

            // This calls the abstract getStatisticsType while the base constructor is still
            // running. A subclass override therefore runs before the subclass constructor body and
            // cannot rely on fields that body sets.
            startStatistics ();
		}

        /**
         * {@link #WithoutTimeout}
         */
        public virtual bool WithoutTimeout{
			get
			{
				// This reads the global ServiceContext flag rather than any state of this bridge.
				return ServiceContext.WithoutTimeout;
			}
    }

        /**
         * {@link #MaxRetries}
         */
        public virtual int MaxRetries {
			get
			{
				return maxRetries;
			}
			set
			{
				maxRetries = value;
			}
		}

		/**
		 * {@link #Communication}
		 */
		public virtual C Communication
		{
			get
			{
				return communication;
			}
		}

        /**
        * {@link #startStatistics}
        */
	    public void startStatistics()
	    {
            // A fresh object replaces the previous one, so counters restart from zero each time
            // this runs.
            statistics = new BridgeStatistics ();
	        statistics.StatisticsType = getStatisticsType();

            // The channel gets the same instance, so counts it records and counts this bridge
            // records go to one place.
            communication.Statistics = statistics;
        }

        /**
        * {@link #getStatisticsType}
        */
	    public abstract int? getStatisticsType();

        /**
        * Puts a message on the output stream.
        * @return true if the message is correctly put on the output stream 
        */
	    public bool put(bool codePoint, string format, params object[] args)
	    {
	        // The text is passed straight to the channel without STX/ETX framing. Use putMessage
	        // for framed messages.
	        return communication.put(codePoint, format, args);
	    }

	    /**
	     * {@link #description}
	     */
	    public string Description
	    {
	        get
	        {
                // Produces, for example, "TcpBridge(channel description)" for a subclass named
                // TcpBridge.
                AStringBuilder buffer = new AStringBuilder();
	            buffer.Append(this.GetType().Name);
                buffer.Append("(").Append(communication.Description).Append(")");
	            return  ((object)buffer).ToString();
	        }
	    }

        /**
		 * {@link GalviNia.logger.ILoggable#Logger}
		 */
        public Logger Logger {
			get
			{
				// The bridge has no logger of its own. Getting or setting this property always
				// goes through the channel.
				return communication.Logger;
			}
			set
			{
				communication.Logger = value;
			}
		}

		/**
		 * {@link message.IDeviceBridge.populateAccount}
		 */
        public virtual void populateAccount(DeviceAccount account){
            // The utility is swapped only when the factory says the new account needs a different
            // one. Later encodes and decodes then use it, because each context takes
            // messageUtility when it is created.
            if (MessageUtilityFactory.newMessageUtilityNeeded(device, account))
            {
                messageUtility = MessageUtilityFactory.getMessageUtility(account);
                Logger.debug($"NEW MESSAGE-UTILITY {messageUtility}");
            }

            // Stored even when the utility is kept, so the next populateBinHeader uses this
            // account's device ID and MAC.
            device = account;
        }

        /**
         * Connects the channel to the device the connection names. The base has no way to dial:
         * its channel is connected before the bridge is made, so it answers whether it is open.
         */
        public virtual bool connect(DeviceConnection connection)
        {
            return Open;
        }

        public virtual bool fastTake(int maxTime)
        {
            // The timeout goes to the channel unchanged. Unlike takeln, it is not passed through
            // getTimeout.
            return communication.fastTake(maxTime);
        }

        /**
         * {@link #Open}
         */
        public virtual bool Open
        {
            get
            {
                return communication.Open;
            }
        }

        /**
         * {@link #Statistics}
         */
        public BridgeStatistics Statistics
        {
            get { return statistics; }
        }

		/**
		 * {@link #dispose}
		 */
		public void dispose(){
			// After this, populateBinHeader stops stamping device ID and MAC until populateAccount
			// is called again.
			device = null;
            startStatistics();
        }

        /// <summary>
        /// Tells whether a response belongs to a request: a reply carries the request ID negated.
        /// For example, request 7 matches response -7 and not 7. A null on either side never
        /// matches.
        /// </summary>
        public bool hasSameRequest(int? requestID, int? responseID)
        {
            if (!requestID.HasValue || !responseID.HasValue)
            {
                return false;
            }

            return requestID.Equals(-1 * responseID);
        }

    /**
     * Methods invoked to close needed assets.
     */
    public bool close()
    {
        // The channel is closed first, then the account is cleared and statistics restart. The
        // channel's own close result is returned.
        bool status = communication.close ();
        dispose ();
        return status;
    }

    /**
		 * {@link message.IBinMessageBridge.putBinExitMessage}
		 */
    public virtual bool putBinExitMessage()
    {
        Logger logger = Logger;
        bool status = Open;
        if (status)
        {
            status = false;
            // Built with the EXECUTE modifier, message type 1 and a new request ID.
            BinHeader request = getBinHeader(new BinExitMessage(), IModifier.MODIFIER_EXECUTE, 1);
            // A null message class means any response class is accepted. Success then depends only
            // on the header's ResponseSuccess flag.
            BinHeader response = putBinRequest<BinExitMessage>(request, null);
            if (response != null)
            {
                if (response.ResponseSuccess)
                {
                    status = true;
                    logger.info("EXIT MESSAGE CORRECTLY SENT AND RECEIVED BY DEVICE.");
                }
                else
                {
                    logger.error("FAILURE DURING RECEIVING EXIT MESSAGE FROM DEVICE!");
                }
            }
            else
            {
                logger.error("UNABLE TO RECEIVE BINEXIT CONFIRMATION FROM DEVICE");
            }
        }
        return status;
    }

    /// <summary>
    /// Runs the generic putRequest exchange, then stamps the current account's device ID and MAC
    /// onto the response. The response is null if the exchange failed.
    /// </summary>
    public virtual BinHeader putBinRequest<M>(BinHeader request, Type messageClass) where M : BinMessage
    {
        BinHeader response = putRequest<BinHeader, BinMessage>(request, typeof(BinHeader), messageClass);

        populateBinHeader (response);

        return response;
    }

    public virtual BinHeader takeBinRequest<M>(Type messageClass) where M : BinMessage
    {
        // Same pattern as putBinRequest, but receive-only, with takeRequest's fixed retry count.
        BinHeader response = takeRequest<BinHeader, BinMessage>(typeof(BinHeader), messageClass);

        populateBinHeader(response);

        return response;
    }

    public virtual BinHeader takeBinMessage<M>(Type messageClass) where M : BinMessage
    {
        // A single read attempt. The result is null if nothing arrives, decoding fails or the
        // message class differs.
        BinHeader header = takeMessage<BinHeader, BinMessage>(typeof(BinHeader), messageClass);

        populateBinHeader(header);

        return header;
    }

    public virtual bool putBinMessage(BinHeader header)
    {
        // Device ID and MAC are stamped before encoding, so they are part of the sent frame.
        populateBinHeader(header);

        return putMessage<BinHeader, BinMessage>(header);
    }

    public virtual bool replyBinRequest(int? messageType, BinHeader response)
    {
        // The response goes out with its request ID negated, as replyRequest does for every header
        // type.
        populateBinHeader(response);

        return replyRequest<BinHeader, BinMessage>(messageType, response);
    }

    public virtual BinHeader newBinResponse(int? messageType, BinHeader request)
    {
        // Keeps the request's ID, device and MAC unchanged. replyBinRequest negates the ID when
        // sending, and the VERIFY modifier and a generic message body mark the reply.
        return new BinHeader
        {
            OperationID = BinMessage.GENERIC,
            RequestID = request.RequestID,
            DeviceID = request.DeviceID,
            MacAddress = request.MacAddress,
            Modifier = IModifier.MODIFIER_VERIFY,
            Message = new BinGenericMessage(),
            MessageType = messageType,
            DataSize = null,
            Crc = null
        };
    }

    /**
		 * {@link #Timeout}
		 */
    public int Timeout { 
			// Read by takeMessage on every attempt, so a change applies to the next read.
			get; 
			set; 
		}

        public virtual BinHeader getBinHeader(BinMessage message, int? modifier, int? messageType) 
        {
            // Stamped from the current account first. The caller's message, modifier and type are
            // then set, and a new ID is drawn for every header built.
            BinHeader header = new BinHeader();

            populateBinHeader(header);

            header.Message = message;
            header.Modifier = modifier;
            header.MessageType = messageType;
            header.RequestID = genRequestID();

            return header;
        }

        public virtual BinHeader getSetBinHeader(BinMessage message, int? messageType)
        {
            // Shorthand for getBinHeader with the SET modifier.
            return getBinHeader(message, IModifier.MODIFIER_SET, messageType);
        }

        public virtual BinHeader getGetBinHeader(BinMessage message, int? messageType)
        {
            // Shorthand for getBinHeader with the GET modifier.
            return getBinHeader(message, IModifier.MODIFIER_GET, messageType);
        }


        public void Dispose()
        {
            // Does the same work as dispose. The channel is left open.
            device = null;

            startStatistics();
        }

        /// <summary>
        /// Returns 1 on the first call, then 2, 3 and so on. The static field belongs to each
        /// closed MessageBridge&lt;C&gt; type, so bridges over different channel types count
        /// separately.
        /// </summary>
        public static int? genRequestID() {
            // The lock is on the open generic type, so one lock covers increments from every
            // MessageBridge<C>. ++REQUESTID returns the new value.
            lock (typeof(MessageBridge<>)) {
                return ++REQUESTID;
            }
        }

	    /**
	     * {@link clearFastTake}
	     */
	    public virtual string clearFastTake ()
	    {
	        // Passes straight through to the channel and returns whatever text the channel gives
	        // back.
	        return communication.clearFastTake();
        }

		/**
		 * {@link #getTimeout}
		 */
		virtual protected internal int getTimeout(int timeout) {
			// Returns the caller's value unchanged unless the global WithoutTimeout flag is set.
			int defaultTimeout = timeout;

            // default parameter in order to avs performances...
            if (ServiceContext.WithoutTimeout){
				defaultTimeout = 0; // no timeout!
			}

			return defaultTimeout;
		}

		/**
		 * {@link #putln}
		 */
		public virtual bool putln(bool codePoint, string format, params Object[] parameters) {
			return communication.putln(codePoint, format, parameters);
        }

		/**
		 * {@link #takeln}
		 */
		public virtual string takeln(int timeout) {
			// The channel sees the adjusted timeout, so WithoutTimeout also affects line reads.
			return communication.takeln(getTimeout(timeout));
		}

		/**
		 * {@link #takeRequest}
		 */
		public virtual T takeRequest<T, M>(Type headerClass, Type messageClass) where T : Header<M, T> where M : Message<T, M>
        {
			// Returns null without counting a failure when the channel is already closed.
			if (!Open) {
				return null;
			}

			// This uses the MAX_RETRIES constant, not the MaxRetries property. A caller changing
			// MaxRetries does not change this loop's limit of 4 reads.
			int retries = MAX_RETRIES;
			bool go = false;
			T header = null;

			Logger logger = Logger;

			try {
				bool firstTime = true;
				// Stops on the first non-null header or after 4 attempts. For example, three empty
				// reads and then a message give that message on the fourth attempt.
				while (!go && retries > 0) {
					// Leaves the loop if the channel closes between attempts. header then keeps
					// the null from the last attempt.
					if (!Open) {
						go = false;
						break;
					}
                    
					if (!firstTime)
					{
                        // Only repeat reads after the first are counted as replies, so one
                        // successful first read adds nothing here.
                        statistics.incMessageRxReplies(1);
					}
					
					header = takeMessage<T, M>(headerClass, messageClass);
					if (header != null) {
						go = true;
					}
					
                    retries--;

					firstTime = false;
				}
			} catch (Exception e) {
				logger.exception(e);
				header = null;
			    statistics.incBridgeExceptions(1);
            }

            return header;
		}

		/**
		 * {@link #replyRequest}
		 */
		public virtual bool replyRequest<H, M>(int? messageType, H response) where H : Header<M, H> where M : Message<H, M>
		{
			// The message type is set before the ID check, so it stays on the response even when
			// the method returns false.
			response.MessageType = messageType;
		    
            // A reply needs an ID to negate. Without one nothing is sent.
            if (!response.RequestID.HasValue)
		    {
		        return false;
		    }

		    // Negates the ID for the send, so the receiver's hasSameRequest matches it against its
		    // request.
		    swapRequestID<H, M>(response);

            bool status = putMessage<H, M>(response);
			
			// Negates it back, so the caller's response object ends up with its original ID
			// whether or not the send succeeded.
			swapRequestID<H, M>(response);
			
			return status;
		}

	    private void swapRequestID<T, H>(Header<H, T> header) where T : Header<H, T> where H : Message<T, H>
	    {
	        int? requestID = header.RequestID;

	        // Multiplies by -1, so 7 becomes -7 and -7 becomes 7. null stays null.
	        header.RequestID = (requestID == null) ? (int?)null : -1 * requestID.Value;
	    }

		/**
		 * {@link #putRequest}
		 */
		public virtual H putRequest<H, M>(H request, Type headerClass, Type messageClass) where H : Header<M, H> where M : Message<H, M>
        {
			// Holds the bridge for the whole send-and-match exchange. takeMessage's own lock on
			// the same object is re-entrant for this thread.
			lock (this) {
				if (request == null || !Open) {
					return null;
				}

				// Two separate budgets: retries counts send attempts, and mismatchings counts
				// wrong responses across all attempts of this call.
				int mismatchings = MAX_MISMATCHINGS;
				int retries = maxRetries;
				bool go = false;
				H response = null;

				Logger logger = Logger;

				try {
					bool firstTime = true;
                    while (Open && mismatchings > 0 && !go && retries > 0)
                    {
						if (!Open) {
							go = false;
							break;
						}

						if (!firstTime)
						{
                            statistics.incMessageTxReplies(1);
						}

                        // This uses the headerClass argument, not the request's runtime type, to
                        // decide whether the request is binary.
                        if (typeof(BinHeader) == headerClass)
						{
							BinHeader binHeader = request as BinHeader;
							
							// Before every send, including resends, a BinBirth content under
							// operation 100 whose SenderTime is already set gets the current time.
							if (binHeader.hasOperationID(100)){
								BinBirth binBirth = binHeader.getContent<BinBirth>();
								if (binBirth != null){
									if (binBirth.SenderTime != null){
										binBirth.SenderTime = DateTime.Now;
									}
								}
							}
						}
						
						// A send failure only uses up one retry. The loop then tries again.
						go = putMessage<H, M>(request);
						if (go) {
							go = false;

							if (!firstTime)
							{
                                statistics.incMessageRxReplies(1);
							}

							// to avoid mismatching messages between requests and responses, I loop...
							response = takeMessage<H, M>(headerClass, messageClass, true);
							// Keeps reading until a response matches both class and ID, no
							// response arrives, the channel closes, or the mismatch budget runs
							// out.
							while (Open && mismatchings > 0 && !go && response != null) {
								
								// first message type...
								if (messageClass != null && response.Message.GetType() != messageClass){
									// The interpolated text shows the budget before the decrement
									// in the argument list takes effect. The first mismatch logs
									// 10 and leaves 9.
									logger.error($"INCOMING MESSAGE CLASS {response.Message.GetType()} DOES NOT MATCH WITH SENT CLASS {messageClass}," +
										$" POSSIBILE OVERHEAD OF WORK? REMAINING {mismatchings} TIMES.",
										response.Message.GetType(), messageClass, mismatchings--);

									// Reads the next message in the hope that the matching
									// response is still queued behind this one.
									response = takeMessage<H, M>(headerClass, messageClass, true);
									go = false; // to force looping...

									continue;
								}

								// then request ID...
								bool match = hasSameRequest(request.RequestID, response.RequestID);

								if (!match) {
									logger.error($"INCOMING RESPONSEID {response.RequestID} DOES NOT MATCH WITH SENT REQUESTID {request.RequestID}," +
										$" POSSIBILE OVERHEAD OF WORK? REMAINING {mismatchings} TIMES.",
										response.RequestID, request.RequestID, mismatchings--);

									// This re-read uses the default alwaysReturnMessage of false.
									// A wrong-class message here comes back as null and ends the
									// inner loop.
									response = takeMessage<H, M>(headerClass, messageClass);
									go = false; // to force looping...

									continue;
								}

								go = true;
							}

							// With MAX_MISMATCHINGS of 10, the tenth wrong response drops the
							// budget to 0. The inner loop then exits with go false and the bridge
							// is closed here.
							if (!go && mismatchings <= 0) {
								close(); // I force closing of this communication.
								logger.error(
										$"FORCEFULLY CLOSING COMMUNICATION DUE MAX OVERHEAD OF {MAX_MISMATCHINGS} TIMES EXCEEDED!",
										MAX_MISMATCHINGS);
								response = null;
							}

							// check response...
							if (response == null) {
								// No response, or a null after closing, uses up this retry, and
								// the outer loop sends the request again if any are left.
								go = false;
							} else if (messageClass != null && response.Message.GetType() != messageClass){
								// This catches a wrong-class response that left the inner loop
								// unmatched, so it is never returned to the caller.
								response = null; // because of mismatching...
								go = false;
							}
						}

						// Each pass through the outer loop costs one retry, whether or not the
						// send succeeded.
						retries--;

						firstTime = false;
					}
				} catch (Exception e) {
					// Any exception ends the whole exchange with null and is counted. The bridge
					// stays open in this path.
					logger.exception(e);
					response = null;
                    statistics.incBridgeExceptions(1);
                }

                return response;
			}
		}

		/**
		 * {@link #putMessage}
		 */
		public virtual bool putMessage<T, H>(T header) where T : Header<H, T> where H : Message<T, H>
		{
			// Nothing is encoded or counted as a failure when the channel is already closed.
			if (!communication.Open) {
				return false;
			}

            Logger logger = Logger;

            bool status = false;
			try {
                bool binary = false;
				BaseContext context;

				// Binary headers take the Base128 byte path unless the global BinNative flag sends
				// them through text encoding and native conversion.
				if (!ServiceContext.BinNative && typeof(BinHeader) == header.GetType()) {
					context = new BinEncodeContext<T, H>(header, logger);// logger is not encapsulated into context for issue in android!
                    context.MessageUtility = messageUtility;
					binary = true;
					
                } else {
                    context = new EncodeContext<T, H>(header, logger);// logger is not encapsulated into context for issue in android!
					context.MessageUtility = messageUtility;
				}

				// The factory picks the encoder by the header's runtime type. The encoder fills
				// the context and sets Complete when it succeeds.
				factory.getMessageEncoder(header.GetType(), messageUtility).execute(factory, context);

				if (context.Complete) {
					if (binary) {
                        byte[] text = ((BinEncodeContext<T, H>)(object)context).Output;

                        Base128 b128Coding = new Base128();
                        // The encoder's bytes are Base128-encoded before being written.
                        // takeMessage reverses this with Base128Decoding on the binary path.
                        text = b128Coding.Base128Encoding(text);

                        // Counted as transmitted before the write, so a failed write adds to both
                        // this and the failure counter.
                        statistics.incMessageTx(1);
                        status = communication.putBytes(text);
                    }
					else {
						String text = ((EncodeContext<T, H>)(object)context).Output;

					    bool sendNative = false;

					    if (ServiceContext.BinNative && typeof(BinHeader) == header.GetType())
					    {
					        if (ServiceContext.DebugMessage)
					        {
					            logger.debug($"ENCODING TEXT \"{text}\" IN BINARY FORMAT..", text);
					        }

					        sendNative = true;

					        // The frame markers are added before conversion, so the converter sees
					        // the full STX-text-ETX frame.
					        text = STX_CHAR + text + ETX_CHAR;

					        string binary64 = messageUtility.jtext2bin(text);

                            if (binary64 != null && binary64.Length > 0 && ServiceContext.DebugHexDumpBinary)
					        {
					            HexDumper hex = new HexDumper(binary64);

					            logger.debug($"PUT HEX DUMP [{hex}]", hex);
					        }

                            if (ServiceContext.AssertMessages) {

								// When assertions are on, the converted text is decoded back so
								// the logger can compare it with the framed original.
								String jtext = messageUtility.jbin2text(binary64);
					
								logger.assertBinMessage(text, jtext);
							}


					        if (binary64 == null || binary64.Length == 0)
					        {
					            logger.throwException($"EXCEPTION DURING CONVERTING FROM TEXT \"{text}s\" TO BIN FORMAT DUE EMPTY CONVERSION!", text);

					            text = null;
					        }
					        else
					        {
					            // Drops the first and last characters of the converted text. The
					            // STX/ETX added further down then frame the payload sent on the
					            // channel.
					            text = binary64.Substring(1, binary64.Length - 1 - 1);
					        }
					    }
                        else if (ServiceContext.SmsNative && typeof(SmsHeader) == header.GetType())
                        {
                            logger.debug($"ENCODING TEXT \"{text}\" IN SMS FORMAT..", text);

                            sendNative = true;

                            // The SMS form replaces the text. An empty result is reported through
                            // the logger's throwException.
                            text = messageUtility.jtext2sms(text);

                            if (text == null || text.Length == 0)
                            {
                                logger.throwException($"NATIVE TEST2SMS FAILURE FOR MESSAGE \"{text}\"", text);
                            }
                        }

                        // SAVING STATISTICS...
                        statistics.incMessageTx (1);

                        // buffer for message...
                        AStringBuilder buffer = new AStringBuilder ();
                        // Only binary headers get the three leading spaces, and they go before
                        // STX. A text frame such as "ab" goes out as STX a b ETX.
                        if (typeof(BinHeader) == header.GetType()) {
                            for (int i = 0; i < DUMMY_CHARACTERS; i++) {
                                buffer.Append (" "); // dummy characters...
                            }
                        }

						buffer.Append(STX_CHAR);
						buffer.Append(text);
						buffer.Append(ETX_CHAR);

						String stext = ((object)buffer).ToString();

						// sendNative tells the channel whether the text came from native binary or
						// SMS conversion.
						status = communication.put(sendNative, stext);
                    }
				} else {
					// An incomplete encode is reported through the logger and sends nothing.
					// status stays false.
					logger.throwException($"ENCODING FAILURE OF MESSAGE \"{header}\"!", header);
				}
			} catch (Exception e) {
				logger.exception(e);
				status = false;
                statistics.incBridgeExceptions(1);
            }

            // Every false result counts as a transmit failure: closed-channel early returns do not
            // reach here, but encoding, conversion and write failures do.
            if (!status)
			{
			    statistics.incMessageTxFailure(1);
			}

            return status;
		}

		/**
		 * {@link #takeMessage}
		 */
		public virtual T takeMessage<T, M>(Type headerClass, Type messageClass) where T : Header<M, T> where M : Message<T,M>
		{
			// The default drops messages of the wrong class. Only putRequest asks for them to be
			// returned.
			return takeMessage<T, M>(headerClass, messageClass, false);
		}

	/**
	 * {@link #takeMessage}
	 */
    /**
    * @param alwaysReturnMessage default is false; true if you want a response even when not matching (if possible!)
		*/
    public virtual T takeMessage<T, M>(Type headerClass, Type messageClass, bool alwaysReturnMessage) where T : Header<M, T> where M : Message<T,M>
        {
			// Serializes reads on this bridge with putRequest, so a read cannot take a response
			// from an exchange that is in progress.
			lock (this) {
			if (!communication.Open) {
				return null;
			}

			Logger logger = Logger;
			T header = null;
            try {
			    // Counted on every attempt, including reads that return nothing.
			    statistics.incMessageRx (1);

                if (!ServiceContext.BinNative && typeof(BinHeader) == headerClass) {
					
					// The channel extracts the bytes between STX and ETX within the adjusted
					// timeout. The result is then Base128-decoded to the encoder's original bytes.
					byte[] binaryText = communication.takeBinaryTarget(STX, ETX, getTimeout(Timeout));
					if (binaryText == null || binaryText.Length == 0) {
						// This early return skips the failure counter at the end, so empty reads
						// count only in incMessageRx.
						return null; // no messages take..
					}

					Base128 b128Coding = new Base128();
                    binaryText = b128Coding.Base128Decoding(binaryText);
					
					BinDecodeContext<T, M> context = new BinDecodeContext<T, M>(binaryText, logger);// logger is not encapsulated into context for issue in android!
                    context.MessageUtility = messageUtility;
                    factory.getMessageEncoder(headerClass, messageUtility).execute(factory, context);

                    header = context.Output;
                } else {
                    
					// Text reads take the characters between STX_CHAR and ETX_CHAR. For binary
					// headers this includes the BinNative case.
					string text = communication.takeTarget (STX_CHAR, ETX_CHAR, getTimeout(Timeout));
					if (text == null || text.Length == 0) {
						return null; // no messages take..
					}

				    if (ServiceContext.BinNative && typeof(BinHeader) == headerClass)
				    {
				        if (text.Length > 0 && ServiceContext.DebugHexDumpBinary)
				        {
				            HexDumper hex = new HexDumper(text);

				            logger.debug($"TAKE HEX DUMP [{hex}]", hex);
				        }

				        // Turns the native binary text back into the encoded text form before
				        // decoding.
				        String base64Text = messageUtility.jbin2text(text);

				        if (ServiceContext.AssertMessages)
				        {
				            // When assertions are on, the decoded text is converted and decoded
				            // again, and the two decodes are compared. A failed conversion drops
				            // the message.
				            String binaryText = messageUtility.jtext2bin(base64Text);

				            if (binaryText == null || binaryText.Length == 0)
				            {
				                logger.error($"CORRUPTED BINARY TEXT \"{binaryText}\" DECODED ASCII TEXT \"{base64Text}\"", text, base64Text);

				                return null;
				            }
							else
							{
								text = messageUtility.jbin2text(binaryText);

								Logger.assertBinMessage(base64Text, text);
							}
						}

						// A conversion that gives nothing is logged with a hex dump and returns
						// null, which skips the failure counter.
						if (base64Text == null || base64Text.Length == 0) {
							logger.error($"RECEIVED UNDECODABLE MESSAGE \"{text}\" DURING COMMUNICATION..", text);

                            HexDumper hex = new HexDumper(text);
                            logger.error($"UNDECODABLE MESSAGE HEX DUMP [{hex}]", hex);

                            return null;
                        }

						text = base64Text;
                    } else if (ServiceContext.SmsNative && typeof(SmsHeader) == headerClass) {
                        text = messageUtility.jsms2text(text);
                    }
					
					// EncoderUtility.removeTx cleans the text before it is handed to the decoder.
					text = EncoderUtility.removeTx(text);
					
					if (ServiceContext.DebugMessage) {
						// 50 << 10 is 51200. Longer texts log only their length and are not
						// printed in full.
						if (text == null || text.Length < (50 << 10)) // prevent error on firmware
						{
							logger.debug($"DECODING RECEIVED TEXT \"{text}\"..", text);
						} else {
							logger.debug($"DECODING RECEIVED TEXT OF {text.Length} CHARACTERS. TEXT TOO LONG.. FIRMWARE?", text.Length);
						}
					}

					DecodeContext<T, M> context = new DecodeContext<T, M>(text, logger);// logger is not encapsulated into context for issue in android!
                    context.MessageUtility = messageUtility;
                    factory.getMessageEncoder(headerClass, messageUtility).execute(factory, context);

                    header = context.Output;
                }
            } catch (Exception e) {
				logger.exception(e);
				header = null;
                statistics.incBridgeExceptions(1);
            }

            // A decoded message of another class is logged, and it is discarded unless the caller
            // asked for it to be returned anyway.
            if (header != null && messageClass != null && header.Message != null && header.Message.GetType() != messageClass){
				logger.error($"REJECTING MESSAGE \"{header}\" DUE MESSAGE-CLASS DIFFERENCE AS EXPECTED!", header);

				if (!alwaysReturnMessage)
				header = null;
			}

			// This counts null results from decode failures, exceptions and class rejections. The
			// early returns above are not counted here.
			if (header == null)
			{
                statistics.incMessageRxFailure(1);
			}

            return header;
			}
		}

		/**
		 * {@link #newRequest}
		 */
		virtual protected internal T newRequest<T, M>(int? messageType, M message, Type headerClass) where T : Header<M, T> where M : Message<T,M>
        {
			T request = null; // default...

			// The choice follows headerClass. The message is cast to that header's message type,
			// and each branch draws a new request ID.
			if (typeof(TcpHeader) == headerClass)
			{
				// A message of another kind throws on the cast, and the exception reaches the
				// caller. Header types other than TCP, binary and SMS give null.
				TcpMessage tcpMessage = (TcpMessage)(object)message;

				request = (object)newTcpRequest(messageType, tcpMessage) as T;
			}
		    else if (typeof(BinHeader) == headerClass)
			{
				BinMessage binMessage = (BinMessage)(object)message;

				request = (object)newBinRequest(messageType, binMessage) as T;
			}
		    else if (typeof(SmsHeader) == headerClass)
		    {
		        SmsMessage smsMessage = (SmsMessage)(object)message;

		        request = (object)newSmsRequest(messageType, smsMessage, null, null) as T;
            }

			return request;
		}

		/**
		 * {@link #newResponse}
		 */
		virtual protected internal H newResponse<H, M>(int? messageType, H request, Type headerClass) where H : Header<M, H> where M : Message<H, M>
        {
			// TCP is recognised by the request's runtime type, binary by headerClass. Any other
			// combination gives null.
			H response = null; // default...

			if (typeof(TcpHeader) == request.GetType())
			{
				TcpHeader tcpHeaderRequest = (TcpHeader)Convert.ChangeType(request, typeof(TcpHeader));

				response = (object)newTcpResponse(messageType, tcpHeaderRequest) as H;
			}
		    else if (typeof(BinHeader) == headerClass)
			{
				BinHeader binHeaderRequest = (BinHeader)Convert.ChangeType(request, typeof(BinHeader));

				response = (object)newBinResponse(messageType, binHeaderRequest) as H;
            }

			return response;
		}

		/**
		 * {@link #flushStreamingMessages}
		 */
		public virtual void flushStreamingMessages<T, M>(Type headerClass, Type messageClass, int flushTimeout) where T : Header<M, T> where M : Message<T,M> {
			bool signal = false;

			Logger logger = Logger;
			// The time limit is only checked after each read returns. A flush can therefore run
			// past flushTimeout by up to one read timeout.
			long begin = DateTimeHelperClass.CurrentUnixTimeMillis();
			do {
				// Discards every message read here. The loop exists only to drain a stream of
				// responses.
				T header = takeMessage<T, M>(headerClass, messageClass, false);
				if (header != null) {
					// A message whose header is not marked as streaming ends the flush, and that
					// message is dropped as well.
					signal = !header.ResponseStreaming;
					if (signal) {
						logger.debug($"RECEIVED NO STREAMING MESSAGE ({header.MessageType}). TERMINATING FLUSH..", header.MessageType);
					}
					else {
						logger.debug("RECEIVED STREAMING MESSAGE. FLUSH CAN CONTINUE..");
					}
				}
				else {
					logger.debug("NO MESSAGE RECEIVED. TERMINATING FLUSH..");
					signal = true;
				}

				// Elapsed time is measured in Unix milliseconds and compared with flushTimeout.
				if (!signal && (DateTimeHelperClass.CurrentUnixTimeMillis() - begin) > flushTimeout) {
					long elapsedTime = DateTimeHelperClass.CurrentUnixTimeMillis() - begin;
					logger.error($"FLUSH TIMEOUT OF {flushTimeout} MILLISECONDS ON {elapsedTime} MILLISECONDS OCCURS. TERMINATING FLUSH..", flushTimeout, elapsedTime);
					signal = true;
				}

			}
			while (!signal);
		}

		/**
		 * {@link #putTcpRequest}
		 */
		public virtual TcpHeader putTcpRequest<M>(TcpHeader request, Type messageClass) where M : TcpMessage
		{
			// Runs the generic send-and-match exchange. Unlike the binary form, no device fields
			// are stamped on the response.
			return putRequest<TcpHeader, TcpMessage>(request, typeof(TcpHeader), messageClass);
		}

		/**
		 * {@link #takeTcpRequest}
		 */
		public virtual TcpHeader takeTcpRequest<M>(Type messageClass) where M : TcpMessage
		{
			// Up to 4 read attempts with TCP headers.
			return takeRequest<TcpHeader, TcpMessage>(typeof(TcpHeader), messageClass);
		}

		/**
		 * {@link #takeTcpMessage}
		 */
		public virtual TcpHeader takeTcpMessage<M>(Type messageClass) where M : TcpMessage
		{
			// A single TCP read attempt, with wrong-class messages dropped.
			return takeMessage<TcpHeader, TcpMessage>(typeof(TcpHeader), messageClass);
		}

		/**
		 * {@link #putTcpMessage}
		 */
		public virtual bool putTcpMessage(TcpHeader header)
		{
			// Encodes and sends one TCP header with STX/ETX framing and no leading spaces.
			return putMessage<TcpHeader, TcpMessage>(header);
		}

		/**
		 * {@link #replyTcpRequest}
		 */
		public virtual bool replyTcpRequest(int? messageType, TcpHeader response)
		{
			// Sends the response with its ID negated, then restores the ID.
			return replyRequest<TcpHeader, TcpMessage>(messageType, response);
		}

		/**
		 * {@link #newTcpResponse}
		 */
		public virtual TcpHeader newTcpResponse(int? messageType, TcpHeader request)
		{
			// The request's ID is copied unchanged. The caller's reply path negates it when
			// sending.
			TcpHeader response = new TcpHeader
			{
				OperationID = TcpMessage.GENERIC,
				RequestID = request.RequestID,
				AccountID = accountID,
				Message = new TcpGenericMessage(),
				MessageType = messageType,
				DataSize = null,
				Crc = null
			};

		    return response;
		}

		/**
		 * {@link #newTcpRequest}
		 */
		public virtual TcpHeader newTcpRequest(int? messageType, TcpMessage message)
		{
		    // Every call draws a new request ID. With a null message the operation ID is null too.
		    TcpHeader header = new TcpHeader
			{
				OperationID = (message == null) ? null : message.OperationID,
				RequestID = genRequestID(),
				AccountID = accountID,
				Message = message,
				MessageType = messageType,
				DataSize = null,
				Crc = null
			};

		    if (message != null) {
				if (message is TcpTransportMessage) {
					TcpTransportMessage transport = (TcpTransportMessage)message;

					if (transport.Message != null && transport.Message is BinHeader) {
						BinHeader binary = (BinHeader)transport.Message;

						// An inner binary header with no ID or ID 0 takes the TCP header's ID. For
						// example, a TCP request given ID 12 also gives 12 to a wrapped binary
						// header whose ID was 0.
						if (binary.RequestID == null || (binary.RequestID != null && binary.RequestID == 0))
						binary.RequestID = header.RequestID;
					}
				}
			}

            return header;
		}

		/**
		 * {@link #newTcpRequest}
		 */
		public virtual TcpHeader newTcpRequest<T, TH>(Message<TH, T> message) where T : Message<TH, T> where TH : Header<T, TH> {
			// The message's format ID decides the route: 4 means the message is sent directly as a
			// TCP message, while 1 and 2 wrap it first in a binary or SMS header.
			int? formatID = message.MessageFormatID;
            TcpHeader tcpRequest = null;
			// 4.Equals(formatID) boxes the nullable value, so a null format ID simply fails every
			// comparison.
			if (4.Equals(formatID)) {
				tcpRequest = newTcpRequest(1, (object)message as TcpMessage);
			} else {
				Type headerClass = null;
				// Any format ID other than 1, 2 or 4 leaves headerClass null, and newRequest then
				// gives null.
				if (1.Equals(formatID)) {
					headerClass = typeof(BinHeader);
				} else if (2.Equals(formatID)) {
					headerClass = typeof(SmsHeader);
				}
				// The inner header gets its own request ID here. The TCP header built next draws
				// another one.
				Header<T, TH> header = (Header<T, TH>)newRequest<TH, T>(1, (object)message as T, headerClass); // only headers extends TcpMessage
				tcpRequest = newTcpRequest<T, TH>(header);
			}
			return tcpRequest;
		}

		/**
		 * {@link #newTcpRequest}
		 */
		public virtual TcpHeader newTcpRequest<T, TH>(Header<T, TH> header) where T : Message<TH, T> where TH : Header<T, TH> {
			int? formatID = header.Message.MessageFormatID;
			// The transport records the inner message's format ID next to the header it carries.
			TcpTransportMessage transport = new TcpTransportMessage
			{
				FormatID = formatID,
				Message = header
			};
		    // The TCP header is always given message type 1, and newTcpRequest copies its ID into
		    // the inner binary header when that ID is missing or 0.
		    return newTcpRequest(1, transport);
		}

        private void populateBinHeader(BinHeader header)
		{
			// Does nothing before populateAccount or after dispose. Headers then keep whatever
			// device ID and MAC they already had.
			if (header != null && device != null)
			{
				header.DeviceID = device.DeviceID;
                header.MacAddress = device.MacAddress;
            }
		}

		/**
		 * {@link #newBinRequest}
		 */
		public virtual BinHeader newBinRequest(int? messageType, BinMessage message)
		{
			// The new request ID is set before stamping, and every request built here uses the GET
			// modifier.
			BinHeader header = new BinHeader
			{
				OperationID = (message == null) ? null : message.OperationID,
				RequestID = genRequestID()
			};
            populateBinHeader(header);
			header.Modifier = IModifier.MODIFIER_GET;
			header.Message = message;
			header.MessageType = messageType;
			header.DataSize = null;
			header.Crc = null;

			return header;
		}

        /**
		 * {@link #flushBinStreamingMessages}
		 */
        public virtual void flushBinStreamingMessages<M>(Type messageClass) where M : BinMessage {
			// 60123 is the flush limit in milliseconds given to flushStreamingMessages.
			this.flushStreamingMessages<BinHeader, BinMessage>(typeof(BinHeader), messageClass, 60123);
		}

		/**
		 * {@link #newSmsRequest}
		 */
		public virtual SmsHeader newSmsRequest(int? messageType, SmsMessage message, String phone, String smsc)
		{
			SmsHeader header = new SmsHeader
			{
				OperationID = (message == null) ? null : message.OperationID,
				RequestID = genRequestID()
			};

		    // Only the device ID is copied. SMS headers carry no MAC address.
		    if (device != null)
			{
				header.DeviceID = device.DeviceID;
			}

			header.Message = message;
			header.MessageType = messageType;
			// The phone and SMS centre are stored as given. newRequest passes null for both.
			header.Phone = phone;
			header.Smsc = smsc;
			header.Crc = null;

			return header;
		}

		/**
		 * {@link #putTxtRequest}
		 */
		public TxtHeader putTxtRequest<M>(TxtHeader request, Type messageClass) where M : TxtMessage
		{
			// Text exchanges use the same matching and retry rules as the other header types, and
			// no device fields are stamped on the response.
			return putRequest<TxtHeader, TxtMessage>(request, typeof(TxtHeader), messageClass);
		}

		/**
		 * {@link #takeTxtRequest}
		 */
		public TxtHeader takeTxtRequest<M>(Type messageClass) where M : TxtMessage
		{
			// Up to 4 read attempts with text headers.
			return takeRequest<TxtHeader, TxtMessage>(typeof(TxtHeader), messageClass);
		}

		/**
		 * {@link #takeTxtMessage}
		 */
		public TxtHeader takeTxtMessage<M>(Type messageClass) where M : TxtMessage
		{
            // A single text read attempt, with wrong-class messages dropped.
            return takeMessage<TxtHeader, TxtMessage>(typeof(TxtHeader), messageClass);
		}

		/**
		 * {@link #putTxtMessage}
		 */
		public bool putTxtMessage(TxtHeader header)
		{
			// Encodes and sends one text header through the text path.
			return putMessage<TxtHeader, TxtMessage>(header);
		}

		/**
		 * {@link #replyTxtRequest}
		 */
		public bool replyTxtRequest(int messageType, TxtHeader response)
		{
			// Sends the response with its ID negated, then restores the ID.
			return replyRequest<TxtHeader, TxtMessage>(messageType, response);
		}

		/**
		 * {@link #newTxtRequest}
		 */
		public TxtHeader newTxtRequest(int messageType, TxtMessage message)
		{
		    // Text headers get an operation ID, a new request ID and the message type, but no
		    // device or account fields.
		    TxtHeader header = new TxtHeader
			{
				OperationID = message == null ? null : message.OperationID,
				RequestID = genRequestID(),
				Message = message,
				MessageType = messageType,
				Crc = null
			};

		    return header;
		}

		/**
		 * {@link #newTxtRequest}
		 */
		public TxtHeader newTxtRequest(TxtMessage message)
		{
			// Uses message type 1, the same default the TCP wrapping methods use.
			return newTxtRequest(1, message);
		}
	}
}
