/*
 * Base for actions that answer an incoming TCP request held in a header. takeResponse pulls the
 * payload of type T out of that header and passes it to the subclass's getResponse. When
 * replyClosing is set, it sends a reply by reusing the same header object, so the reply keeps the
 * incoming RequestID.
 */
namespace GalviNia.action
{
	using System;

	using Logger = GalviNia.logger.Logger;
	using TcpGenericMessage = GalviNia.message.tcp.TcpGenericMessage;
	using TcpHeader = GalviNia.message.tcp.TcpHeader;
	using TcpMessage = GalviNia.message.tcp.TcpMessage;
	using ServiceBridge = GalviNia.service.ServiceBridge;

	public abstract class ActionResponse<I, H, P, T> : Action<I, H, P>, IResponse where I : GalviNia.service.ClientInstance<H, P, I> where H : GalviNia.service.ServiceCommunication<P, I, H> where P : GalviNia.service.ServiceContext where T : GalviNia.message.tcp.TcpMessage
	{
		private readonly TcpHeader header;
		private bool replyClosing;

		protected ActionResponse(I instance, TcpHeader header, bool replyClosing) : base(instance)
		{
			this.header = header;
			this.replyClosing = replyClosing;
		}

		protected internal abstract Type MessageClass {get;}

		protected internal abstract TcpMessage getResponse(ServiceBridge io, T input, Logger logger);

		public virtual TcpHeader Header
		{
			get
			{
				return header;
			}
		}

		public virtual bool ReplyClosing
		{
			get
			{
				return replyClosing;
			}
			set
			{
				this.replyClosing = value;
			}
		}

		public virtual void takeResponse()
		{
			Logger logger = Logger;
			ServiceBridge io = Ethernet;
			Type messageClass = MessageClass;
			T message = getMessage(messageClass);
			TcpMessage response = null;
			if (message == null)
			{
				logger.error("{0} FORCEFULLY STOPPED DUE MESSAGE FORMAT UNKNOW!", messageClass.Name);
				response = null;
			}
			else
			{
				response = getResponse(io, message, logger);
			}

			if (!replyClosing)
			{
				return;
			}

			// The reply type is 8 when getResponse produced a message and 64 when it returned null
			// or the payload could not be read. In the second case a new TcpGenericMessage becomes
			// the body, so the header always carries a message.
			int? reply = response != null ? 8 : 64;
			if (response == null)
			{
				response = new TcpGenericMessage();
			}

			TcpHeader responseHeader = Header;
			responseHeader.OperationID = response.OperationID;
			responseHeader.Message = response;
			var done = replyTcpRequest(io, reply, responseHeader);
			if (!done)
			{
				logger.error("ERRORS REPLYING AT REQUESTID {0}!", responseHeader.RequestID);
			}
		}

		/// <summary>
		/// Returns the header's content as T, or default when no header was given.
		/// </summary>
		public virtual T getMessage(Type messageClass)
		{
			T result;
			result = default(T);
			if (header != null)
			{
				result = header.getContent<T>();
			}
			return result;
		}

		/// <summary>
		/// Overridable so that a subclass can send the reply another way.
		/// </summary>
		protected internal virtual bool replyTcpRequest(ServiceBridge io, int? messageType, TcpHeader response)
		{
			return io.replyTcpRequest(messageType, response);
		}
	}
}
