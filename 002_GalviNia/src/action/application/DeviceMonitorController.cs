/*
 * Coordinates request/response traffic and device monitor streaming over the application's
 * EthernetBridge. run is a reader loop: it takes each incoming BinHeader and routes it to a
 * listener found in mapPendingRequests, by negated request ID, or in mapPendingStreaming, by
 * operation ID. When the connection closes, run disposes every pending listener. execute
 * repeatedly registers a monitor request with countdown 15, waits on the listener's RESPONSE
 * object, then waits on CLOSING before asking again. putBinRequest registers a one-off request and
 * blocks for its response. The two maps are shared, so every access locks the map itself.
 */
using System;
using TorneLor.id;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.utility;
using TorneLor.utility;

namespace GalviNia.action.application
{
	public class DeviceMonitorController : IMonitorable
	{
		public bool Working
		{
			get
			{
				return true;
			}
		}

		public bool forcefullyKill()
		{
			return true;
		}

		/// <summary>
		/// Callback contract for a pending request or stream. run hands it responses, streaming
		/// frames and closing frames, and calls dispose when the connection ends.
		/// </summary>
		private interface IBinHeaderListener
		{
			int? RequestID {get;}
			int? OperationID {get;}
			void onResponse(BinHeader response);
			void onStreaming(BinHeader response);
			void onClosing(BinHeader response);
			void dispose();
		}

		/// <summary>
		/// Tracks one outgoing request. The mutex is taken at construction, so a later waitUnlock
		/// blocks until onResponse with a non-null header, or dispose, releases it. Waiters on
		/// RESPONSE are woken by run or dispose.
		/// </summary>
		private class BinRequestOperation : IMonitorable, IBinHeaderListener
		{
			private readonly DeviceMonitorController outerInstance;

			internal readonly BinHeader request;
			internal BinHeader response;
			internal readonly LockMutex @lock = new LockMutex();

			public readonly object RESPONSE = new object();

			internal BinRequestOperation(DeviceMonitorController outerInstance, BinHeader request)
			{
				this.outerInstance = outerInstance;
				this.request = request;
				@lock.@lock();
			}

			public virtual bool ResponseSuccess
			{
				get
				{
					bool result = false;
					if (response != null)
					{
						result = response.ResponseSuccess;
					}
					return result;
				}
			}

			public virtual BinHeader Request
			{
				get
				{
					return request;
				}
			}

			public virtual BinHeader Response
			{
				get
				{
					return response;
				}
			}

			public virtual bool Alive
			{
				get
				{
					return true;
				}
			}

			public virtual int? RequestID
			{
				get
				{
					return request.RequestID;
				}
			}

			public virtual int? OperationID
			{
				get
				{
					return request.OperationID;
				}
			}

			/// <summary>
			/// A null response is stored but does not release the mutex, so the waiter keeps
			/// blocking.
			/// </summary>
			public virtual void onResponse(BinHeader response)
			{
				this.response = response;
				if (response != null)
				{
					@lock.unlock();
				}
			}

			public virtual void onStreaming(BinHeader response)
			{
			}

			public virtual void onClosing(BinHeader response)
			{
			}

			/// <summary>
			/// Releases the mutex and wakes RESPONSE waiters with no response stored, so they see
			/// Response as null.
			/// </summary>
			public virtual void dispose()
			{
				@lock.unlock();
				MonitorUtility.notifyAllWaiting(RESPONSE);
			}

			public bool Working
			{
				get
				{
					return true;
				}
			}

			public bool forcefullyKill()
			{
				return true;
			}

			public virtual bool execute()
			{
				return true;
			}

			/// <summary>
			/// Sends the request up to MaxRetries times; MaxRetries 3 allows three sends. A send
			/// counts only when putMessage succeeds, a response arrives within the wait, and
			/// hasSameRequest matches its request ID against ours. If no response is held at the
			/// end, or an exception occurred, the bridge is closed. RESPONSE is notified either
			/// way.
			/// </summary>
			public void run()
			{
				EthernetBridge ethernet = outerInstance.application.Ethernet;
				if (!ethernet.Open)
				{
					return;
				}
				int maximumRetries = ethernet.MaxRetries;
				bool correctSent = false;
				response = null;
				try
				{
					while (!correctSent && maximumRetries > 0)
					{
						--maximumRetries;
						if (!ethernet.Open)
						{
							correctSent = false;
							break;
						}
						correctSent = ethernet.putMessage<BinHeader, BinMessage>(request);
						if (correctSent)
						{
							correctSent = false;
							if (ethernet.WithoutTimeout)
							{
								@lock.waitUnlock();
							}
							else
							{
								@lock.waitUnlock(ethernet.Timeout);
							}
							if (response != null)
							{
								correctSent = ethernet.hasSameRequest(request.RequestID, response.RequestID);
							}
						}
					}
				}
				catch (Exception exception)
				{
					outerInstance.logger.exception(exception);
					response = null;
				}
				if (response == null)
				{
					ethernet.close();
				}
				MonitorUtility.notifyAllWaiting(RESPONSE);
			}
		}

		/// <summary>
		/// Request that opens a device monitor stream. It counts streaming frames and signals
		/// CLOSING when the device ends the stream or the listener is disposed.
		/// </summary>
		private class BinMonitorOperation : BinRequestOperation
		{
			private readonly DeviceMonitorController outerInstance;

			internal bool closing;
			internal int streaming;

			public readonly object CLOSING = new object();

			internal BinMonitorOperation(DeviceMonitorController outerInstance, BinHeader header) : base(outerInstance, header)
			{
				this.outerInstance = outerInstance;
				closing = false;
				streaming = 0;
			}

			public virtual bool Closing
			{
				get
				{
					return closing;
				}
			}

			public virtual int Streaming
			{
				get
				{
					return streaming;
				}
			}

			/// <summary>
			/// The first response also goes through onStreaming. If it carries operation 108, it is
			/// counted and forwarded as monitor data before waiters are released.
			/// </summary>
			public override void onResponse(BinHeader response)
			{
				onStreaming(response);
				base.onResponse(response);
			}

			public override void onStreaming(BinHeader response)
			{
				// Frames without operation ID 108 are ignored and not counted.
				if (!response.hasOperationID(108))
				{
					return;
				}
				++streaming;
				BinDeviceMonitor monitor = response.getContent<BinDeviceMonitor>();
				outerInstance.logger.debug(string.Format("RECEIVED DEVICE MONITOR STREAMING WITH COUNTDOWN={0}..", monitor.Countdown), monitor.Countdown);
				outerInstance.application.Listener.onMonitor(monitor);
			}

			/// <summary>
			/// Answers the closing frame with 8 while the bridge is open, and a failed reply closes
			/// the whole application. CLOSING waiters are woken whether or not a reply was sent.
			/// </summary>
			public override void onClosing(BinHeader response)
			{
				EthernetBridge ethernet = outerInstance.application.Ethernet;
				if (ethernet.Open)
				{
					if (!ethernet.replyBinRequest(8, response))
					{
						outerInstance.logger.error("ABORT CONNECTION DUE ERRORS DURING REPLYING AT DEVICE MONITOR CLOSING REQUEST");
						outerInstance.application.close();
					}
				}
				MonitorUtility.notifyAllWaiting(CLOSING);
				closing = true;
			}

			public override void dispose()
			{
				base.dispose();
				MonitorUtility.notifyAllWaiting(CLOSING);
			}
		}

		private const int COUNTDOWN = 15;
		private readonly ApplicationDeviceMonitor application;
		private readonly Logger logger;
		/// <summary>
		/// Keyed by the request ID a caller sent; run looks entries up with the negated ID of each
		/// incoming frame.
		/// </summary>
		private readonly HashMap<int?, IBinHeaderListener> mapPendingRequests;
		/// <summary>
		/// Keyed by operation ID. It holds monitor listeners whose stream was confirmed, until a
		/// closing frame removes them.
		/// </summary>
		private readonly HashMap<int?, IBinHeaderListener> mapPendingStreaming;
		public DeviceMonitorController(ApplicationDeviceMonitor application, Logger logger)
		{
			this.application = application;
			this.logger = logger;
			mapPendingRequests = new HashMap<int?, IBinHeaderListener>();
			mapPendingStreaming = new HashMap<int?, IBinHeaderListener>();
		}

		public void run()
		{
			EthernetBridge ethernet = application.Ethernet;
			while (ethernet.Open)
			{
				BinHeader response = ethernet.takeBinMessage<BinMessage>(null);
				if (response != null && response.RequestID != null && response.OperationID != null)
				{
					IBinHeaderListener requestListener = null;
					IBinHeaderListener streamingListener = null;
					lock (mapPendingRequests)
					{
						// Incoming frames carry the negated request ID, so an incoming -12 finds
						// the listener registered under 12.
						requestListener = mapPendingRequests[-1 * response.RequestID];
					}
					lock (mapPendingStreaming)
					{
						streamingListener = mapPendingStreaming[response.OperationID];
					}
					// A matching request takes precedence. Only unmatched frames are treated as
					// closing (type 4), streaming (type 2) or unexpected.
					if (requestListener != null)
					{
						requestListener.onResponse(response);
					}
					else
					{
						if (response.hasMessageType(4))
						{
							if (streamingListener == null)
							{
								logger.error(string.Format("RECEIVED UNCONTROLLABLE CLOSING \"{0}\", SUCCESS AUTO-REPLYING..", response), response);
								ethernet.replyBinRequest(8, response);
							}
							else
							{
								// The stream entry is removed before onClosing runs, so later
								// frames for this operation ID find no streaming listener.
								lock (mapPendingStreaming)
								{
									mapPendingStreaming.Remove(response.OperationID);
								}
								streamingListener.onClosing(response);
							}
						}
						else if (response.hasMessageType(2))
						{
							if (streamingListener == null)
							{
								logger.error(string.Format("RECEIVED UNCONTROLLABLE STREAMING \"{0}\"..", response), response);
							}
							else
							{
								streamingListener.onStreaming(response);
							}
						}
						else
						{
							logger.error(string.Format("RECEIVED UNCONTROLLABLE MESSAGE \"{0}\"..", response), response);
						}
					}
					// Removal happens for every frame that has both IDs, whether or not a listener
					// matched.
					lock (mapPendingRequests)
					{
						mapPendingRequests.Remove(-1 * response.RequestID);
					}
				}
			}
			//DISPOSE ALL REQUESTS AS ERROR, DUE NO-RESPONSE BECAUSE CLOSED CONNECTION
			lock (mapPendingRequests)
			{
				foreach (IBinHeaderListener listener in mapPendingRequests.Values)
				{
					logger.error(string.Format("DISPOSING PENDING REQUEST OF \"{0}\"..", listener), listener);
					listener.dispose();
				}
				mapPendingRequests.Clear();
			}
			//DISPOSE ALL STREAMINGS AS ERROR, DUE NO-RESPONSE BECAUSE CLOSED CONNECTION
			lock (mapPendingStreaming)
			{
				foreach (IBinHeaderListener listener in mapPendingStreaming.Values)
				{
					logger.error(string.Format("DISPOSING PENDING STREAMING OF \"{0}\"..", listener), listener);
					listener.dispose();
				}
				mapPendingStreaming.Clear();
			}
		}

		/// <summary>
		/// Loops while the bridge is open and each request gets a response. A null response closes
		/// the bridge and ends the loop; a non-success response is logged and a new request is
		/// sent.
		/// </summary>
		public virtual void execute()
		{
			long beginTime = DateTimeHelperClass.CurrentUnixTimeMillis();
			EthernetBridge ethernet = application.Ethernet;
			bool correctOperation = true;
			while (correctOperation && ethernet.Open)
			{
				BinDeviceMonitor request = new BinDeviceMonitor();
				request.blow();
				request.Countdown = COUNTDOWN;
				BinHeader messageRequest = ethernet.getBinHeader(request, IModifier.MODIFIER_GET, 1);
				BinMonitorOperation listener = new BinMonitorOperation(this, messageRequest);
				logger.debug("SENDING DEVICE MONITOR STREAMING REQUEST WITH COUNTDOWN=%d", request.Countdown);
				lock (mapPendingRequests)
				{
					// Removing before inserting replaces any older listener under the same request
					// ID.
					mapPendingRequests.Remove(listener.RequestID);
					mapPendingRequests[listener.RequestID] = listener;
				}
				listener.execute();
				MonitorUtility.waitNotify(listener.RESPONSE);
				if (listener.Response == null)
				{
					logger.error("ABORT CONNECTION DUE UNABLE TO RETRIEVE RESPONSE FOR DEVICE MONITOR REQUEST");
					ethernet.close();
					correctOperation = false;
				}
				else if (listener.ResponseSuccess)
				{
					// Only a confirmed stream is registered by operation ID, which lets run route
					// its streaming and closing frames to this listener.
					lock (mapPendingStreaming)
					{
						mapPendingStreaming.Remove(listener.OperationID);
						mapPendingStreaming[listener.OperationID] = listener;
					}
					logger.debug("RECEIVED DEVICE MONITOR STREAMING CONFIRMATION, WAITING FOR CLOSING..");
					int streamingAtCaller;
					// streamingAtCaller takes the listener count after each wake, so the loop ends
					// once the closing or dispose notification has been received.
					do
					{
						// Wakes come from onClosing or dispose notifying CLOSING. The loop repeats
						// only if Streaming changes between its read and the while check.
						MonitorUtility.waitNotify(listener.CLOSING);
						streamingAtCaller = listener.Streaming;
					}
					while (streamingAtCaller != listener.Streaming);
					logger.debug("DEVICE MONITOR CLOSING NOTIFIED, TRYING TO SEND ANOTHER STREAMING..");
				}
				else
				{
					logger.error("RECEIVED NO-STREAMING RESPONSE FROM DEVICE AT MONITOR REQUEST, WHY THIS?");
					correctOperation = true;
				}
			}
			beginTime = DateTimeHelperClass.CurrentUnixTimeMillis() - beginTime;
			logger.info(string.Format("EXITING FROM DEVICE MONITOR STREAMING CONTROLLING AFTER {0} TIMES.", DateUtility.formatMilliseconds(beginTime)), DateUtility.formatMilliseconds(beginTime));
		}

		/// <summary>
		/// Returns null for a null request or operation ID, for operations 108, 105 and 104, and
		/// when a request with the same operation ID is already pending. Otherwise it registers the
		/// request by RequestID, blocks on RESPONSE and returns whatever response the listener
		/// holds, which may be null.
		/// </summary>
		public virtual BinHeader putBinRequest(BinHeader request)
		{
			if (request == null || request.OperationID == null)
			{
				return null;
			}
			if (request.OperationID.Equals(108) || request.OperationID.Equals(105) || request.OperationID.Equals(104))
			{
				logger.error("ERRORS DURING CONTROLLING REQUEST DUE REQUEST IS STREAMING REQUEST!");
				return null;
			}
			bool exist = false;
			BinRequestOperation listener = null;
			lock (mapPendingRequests)
			{
				// The duplicate check compares operation IDs, not request IDs, so this method
				// refuses a second request for an operation that is already pending.
				foreach (IBinHeaderListener pending in mapPendingRequests.Values)
				{
					if (pending.OperationID.Equals(request.OperationID))
					{
						exist = true;
						break;
					}
				}
				if (!exist)
				{
					listener = new BinRequestOperation(this, request);
					mapPendingRequests.Remove(listener.RequestID);
					mapPendingRequests[listener.RequestID] = listener;
				}
			}
			if (exist || listener == null)
			{
				logger.error(string.Format("REQUEST \"{0}\" ACTUALLY ALREADY CONTROLLED BY DEVICE MONITOR CONTROLLER!", request), request);
				return null;
			}
			long beginTime = DateTimeHelperClass.CurrentUnixTimeMillis();
			listener.execute();
			MonitorUtility.waitNotify(listener.RESPONSE);
			// The entry is not removed here. run removes it when a frame with the matching negated
			// ID arrives, or clears it when the connection closes.
			BinHeader response = listener.Response;
			beginTime = DateTimeHelperClass.CurrentUnixTimeMillis() - beginTime;
			logger.info(string.Format("EXITING FROM DEVICE MONITOR REQUEST CONTROLLING AFTER {0} TIMES.", DateUtility.formatMilliseconds(beginTime)), DateUtility.formatMilliseconds(beginTime));
			return response;
		}
	}

}
