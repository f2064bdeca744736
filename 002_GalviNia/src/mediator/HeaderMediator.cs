/*
 * Relays headers both ways between two Ethernet bridges and pairs requests with their responses.
 * Each side gets a MediatorBridge whose run loop reads through the subclass's take hook and
 * enqueues entries into one shared queue, each tagged with the side it came from. execute drains
 * that queue and writes each entry to the opposite side through the put hook, recording requests
 * by key so that a later response can be matched. An exit message or a failed write closes both
 * bridges. execute ends once either bridge is closed and the queue is empty.
 */
using System;
using System.Collections.Generic;
using TorneLor.id;
using TorneLor.utility;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.utility;

namespace GalviNia.mediator
{
	/// <summary>
	/// Mediates sources and destinations which are exchanging Headers in their specific format.
	/// </summary>
	public abstract class HeaderMediator<T,H>
		where T : GalviNia.message.Header<H, T>
		where H : Message<T, H>
	{
		private readonly MediatorBridge<T, H> destination;
		private readonly Logger logger;
		/// <summary>
		/// Shared by both bridges' run loops, which enqueue, and by execute, which dequeues.
		/// </summary>
		private readonly Queue<HeaderEntry<T, H>> queue;
		private readonly MediatorBridge<T, H> source;

		/// <summary>
		/// Subclasses supply these four hooks: take returns the next header from a side, or null
		/// when there is nothing to relay, and put writes a header and reports success.
		/// </summary>
		protected internal abstract T takeSourceMessage(EthernetBridge source);

		protected internal abstract T takeDestinationMessage(EthernetBridge destination);

		protected internal abstract bool putSourceMessage(EthernetBridge source, T response);

		protected internal abstract bool putDestinationMessage(EthernetBridge destination, T response);

		public HeaderMediator(EthernetBridge source, EthernetBridge destination, Logger logger)
		{
			queue = new Queue<HeaderEntry<T, H>>();
			this.logger = logger;
			// Both bridges receive the same queue, so entries from either side are handled in
			// arrival order by one execute loop.
			this.source = new MediatorBridgeAnonymousInnerClassHelper(this, source, queue);
			this.destination = new MediatorBridgeAnonymousInnerClassHelper2(this, destination, queue);
		}

		private class MediatorBridgeAnonymousInnerClassHelper : MediatorBridge<T, H>
		{
			private readonly HeaderMediator<T, H> outerInstance;

			public MediatorBridgeAnonymousInnerClassHelper(HeaderMediator<T, H> outerInstance, EthernetBridge source, Queue<HeaderEntry<T, H>> queue) : base(outerInstance, source, queue)
			{
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// True tags entries as coming from the source, which execute routes to the
			/// destination; the second helper returns false, so its entries go back to the source.
			/// </summary>
			protected internal override bool Source
			{
				get
				{
					return true;
				}
			}

			protected internal override T takeMessage(EthernetBridge bridge)
			{
				return outerInstance.takeSourceMessage(bridge);
			}

			protected internal override bool putMessage(EthernetBridge bridge, T header)
			{
				return outerInstance.putSourceMessage(bridge, header);
			}
		}

		private class MediatorBridgeAnonymousInnerClassHelper2 : MediatorBridge<T, H>
		{
			private readonly HeaderMediator<T, H> outerInstance;

			public MediatorBridgeAnonymousInnerClassHelper2(HeaderMediator<T, H> outerInstance, EthernetBridge destination, Queue<HeaderEntry<T, H>> queue) : base(outerInstance, destination, queue)
			{
				this.outerInstance = outerInstance;
			}

			protected internal override bool Source
			{
				get
				{
					return false;
				}
			}

			protected internal override T takeMessage(EthernetBridge bridge)
			{
				return outerInstance.takeDestinationMessage(bridge);
			}

			protected internal override bool putMessage(EthernetBridge bridge, T header)
			{
				return outerInstance.putDestinationMessage(bridge, header);
			}
		}

		/// <summary>
		/// Open only while both bridges exist and are open; execute keeps looping until this is
		/// false and the queue is empty.
		/// </summary>
		public virtual bool Open
		{
			get
			{
				bool open = true;
				if (source == null || !source.Open)
				{
					open = false;
				}

				if (destination == null || !destination.Open)
				{
					open = false;
				}
				return open;
			}
		}

		/// <summary>
		/// Runs on the calling thread until mediation ends. It only consumes the queue, so each
		/// bridge's run loop must be running for any entries to arrive.
		/// </summary>
		public virtual void execute()
		{
			// Pending requests keyed by origin side and request ID, e.g. "source-5"; an entry is
			// removed when its response is handled.
			HashMap<string, HeaderEntry<T, H>> requests = new HashMap<string, HeaderEntry<T, H>>();

			while (Open || queue.Count != 0)
			{
				HeaderEntry<T, H> entry = null;
				try
				{
					// Dequeue throws on an empty queue; the catch turns that into a null entry, so
					// the loop just spins again.
					entry = queue.Dequeue();
				}
				catch (Exception)
				{
					entry = null;
				}
				if (entry != null)
				{
					T header = entry.Header;

					// Route to the opposite side: source entries go to the destination bridge and
					// destination entries go to the source bridge.
					MediatorBridge<T, H> bridge = source;
					if (entry.Source)
					{
						bridge = destination;
					}

					// Exit is tested first because Request, Response and Streaming all return
					// false for an exit header.
					if (entry.Exit)
					{
						logger.info(string.Format("RECEIVED EXIT REQUEST FROM \"{0}\".", entry), entry);
						close();
					}
					else
					{
						if (entry.Request)
						{
							string requestKey = getRequestKey(entry.Source, entry.RequestID);
							// A repeated request ID from the same side replaces the earlier
							// pending entry.
							requests.Remove(requestKey);
							requests[requestKey] = entry;

							if (!bridge.putMessage(header))
							{
								logger.error(string.Format("MEDIATION ERRORS REQUESTING MESSAGE \"{0}\"..", entry), entry);
								close();
							}
						}
						else
						{
							if (entry.Response)
							{
								// E.g. request ID 5 from the source is stored as "source-5"; the
								// destination answers with ID -5, and getResponseKey(false, -5)
								// flips both side and sign, giving "source-5" again.
								string responseKey = getResponseKey(entry.Source, entry.RequestID);

								HeaderEntry<T, H> reqEntry = requests[responseKey];
								requests.Remove(responseKey);

								if (reqEntry == null)
								{
									logger.error(string.Format("MEDIATION ERRORS DUE UNABLE TO MATCH REQUEST FOR RESPONSE ENTRY \"{0}\"", entry), entry);
									close();
								}
								else
								{
									if (!bridge.putMessage(header))
									{
										logger.error(string.Format("MEDIATION ERRORS REPLYING AT REQUEST \"{0}\" WITH RESPONSE \"{1}\"..", reqEntry, entry), reqEntry, entry);
										close();
									}
								}
							}
							else
							{
								if (entry.Streaming)
								{
									if (!bridge.putMessage(header))
									{
										logger.error(string.Format("MEDIATION ERRORS STREAMING MESSAGE \"{0}\"..", entry), entry);
										close();
									}
								}
								else
								{
									// Entries that are neither exit, request, response nor stream
									// are logged, but mediation goes on.
									logger.error(string.Format("MEDIATION ERRORS DYE UNKNOW REQUEST \"{0}\"", entry), entry);
								}
							}
						}
					}
				}
			}
		}

		private string getRequestKey(bool source, int? requestID)
		{
			if (!requestID.HasValue)
			{
				return null;
			}
			return string.Format("{0}-{1}", source ? "source" : "destination", requestID);
		}

		/// <summary>
		/// Builds the key the matching request was stored under: the opposite side and the negated
		/// ID, with a null ID giving a null key.
		/// </summary>
		private string getResponseKey(bool source, int? requestID)
		{
			return getRequestKey(!source, requestID != null ? -1 * requestID : null);
		}

		/// <summary>
		/// Closes both bridges even when the first close fails, and returns true only if both
		/// succeed.
		/// </summary>
		public virtual bool close()
		{
			bool closed = true;

			if (!source.close())
			{
				closed = false;
			}

			if (!destination.close())
			{
				closed = false;
			}
			return closed;
		}

		/// <summary>
		/// One queued header together with the side it was read from; the properties classify it by
		/// message type and by the sign of its request ID.
		/// </summary>
		private class HeaderEntry<T, H>
			where T : GalviNia.message.Header<H, T>
			where H : Message<T, H>
		{
			internal readonly T header;
			private readonly HeaderMediator<T, H> outerInstance;
			internal readonly bool source;

			internal HeaderEntry(HeaderMediator<T,H> outerInstance, bool source, T header)
			{
				this.outerInstance = outerInstance;
				this.source = source;
				this.header = header;
			}

			public virtual bool Source
			{
				get
				{
					return source;
				}
			}

			public virtual T Header
			{
				get
				{
					return header;
				}
			}

			/// <summary>
			/// True for a non-exit header of type REQUEST or SERVICE_REQUEST whose request ID is
			/// positive; a zero or missing ID makes it false.
			/// </summary>
			public virtual bool Request
			{
				get
				{
					if ((object)header != null && !Exit && (header.hasMessageType((int?)ActionType.REQUEST) || header.hasMessageType((int?)ActionType.SERVICE_REQUEST)))
					{
						int? requestID = header.RequestID;
						if (requestID != null && requestID.Value > 0)
						{
							return requestID != null;
						}
					}
					return false;
				}
			}

			/// <summary>
			/// A response is any non-exit, non-request, non-stream header with a negative request
			/// ID, whatever its message type.
			/// </summary>
			public virtual bool Response
			{
				get
				{
					if ((object)header != null && !Exit && !Request && !header.hasMessageType((int?)ActionType.STREAM))
					{
						int? requestID = header.RequestID;
						if (requestID != null && requestID.Value < 0)
						{
							return requestID != null;
						}
					}
					return false;
				}
			}

			public virtual bool Streaming
			{
				get
				{
					return (object)header != null && !Exit && header.hasMessageType((int?)ActionType.STREAM);
				}
			}

			public virtual bool Exit
			{
				get
				{
					return (object)header != null && header.isExitMessage();
				}
			}

			public virtual int? RequestID
			{
				get
				{
					int? requestID = null;
					if ((object)header != null)
					{
						requestID = header.RequestID;
					}
					return requestID;
				}
			}

			public override string ToString()
			{
				AStringBuilder sb = new AStringBuilder();
				sb.Append(source ? "*SOURCE*" : "*DESTINATION*");
				sb.Append(" ");
				sb.Append(header);
				return sb.ToString();
			}
		}

		/// <summary>
		/// Wraps one side's EthernetBridge: run turns incoming messages into queued entries, and
		/// putMessage sends outgoing ones.
		/// </summary>
		private abstract class MediatorBridge<T, H> : IMonitorable
			where T : GalviNia.message.Header<H, T>
			where H : Message<T, H>
		{
			internal readonly EthernetBridge bridge;
			private readonly HeaderMediator<T, H> outerInstance;
			internal readonly Queue<HeaderEntry<T, H>> queue;

			protected internal abstract bool Source { get; }

			protected internal abstract T takeMessage(EthernetBridge bridge);

			protected internal abstract bool putMessage(EthernetBridge bridge, T header);

			internal MediatorBridge(HeaderMediator<T, H> outerInstance, EthernetBridge bridge, Queue<HeaderEntry<T, H>> queue)
			{
				this.outerInstance = outerInstance;
				this.bridge = bridge;
				this.queue = queue;
			}

			public virtual bool Open
			{
				get
				{
					return bridge.Open;
				}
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

			/// <summary>
			/// Reads until the bridge closes. Null headers are skipped, and an exception while
			/// queuing drops only that message, so reading continues.
			/// </summary>
			public void run()
			{
				bool source = Source;
				while (bridge.Open)
				{
					T header = takeMessage(bridge);
					if ((object)header != null)
					{
						try
						{
							HeaderEntry<T, H> entry = new HeaderEntry<T, H>(outerInstance, source, header);
							queue.Enqueue(entry);
						}
						catch (Exception)
						{
							// Not interested, inseted wants to mediates other messages.
						}
					}
				}
			}

			/// <summary>
			/// Delegates to the abstract overload with this side's bridge; the helper subclasses
			/// route that overload to the mediator's put hooks.
			/// </summary>
			protected internal virtual bool putMessage(T header)
			{
				return putMessage(bridge, header);
			}

			public virtual bool close()
			{
				return bridge.close();
			}
		}
	}

}
