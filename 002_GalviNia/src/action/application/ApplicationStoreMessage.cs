/*
 * Sends a caller-supplied list of SMS or binary message headers to the core, one TCP request per
 * header, and records the request and reply of each header the core accepts. It runs through the
 * inherited execute, which registers a CommandAccount before doProcess is called. doProcess wraps
 * each header in a TcpTransportMessage tagged with a format id chosen by the header's type.
 * RequestResponse pairs a sent TcpHeader with its reply, and listResponses is rebuilt on every
 * run.
 */
using System.Collections.Generic;

using ApplicationContext = GalviNia.application.ApplicationContext;
using EthernetBridge = GalviNia.io.ethernet.EthernetBridge;
using Logger = GalviNia.logger.Logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.sms;
using GalviNia.message.tcp;
using GalviNia.account;
using StringBuilder = TorneLor.utility.AStringBuilder;
using TorneLor.utility;

namespace GalviNia.action.application
{
	public class ApplicationStoreMessage<H, M>:ApplicationAction<CommandAccount> where H:GalviNia.message.Header<M, H> where M:GalviNia.message.Message<H, M>
	{
        // ***************************************
        // PUBLIC CLASSES
        // ***************************************
        public class RequestResponse<T2, T3> where T2 : GalviNia.message.Header<T3, T2> where T3 : GalviNia.message.Message<T2, T3>
        {
            private readonly ApplicationStoreMessage<T2, T3> outerInstance;
            internal TcpHeader request;
            internal TcpHeader response;

            internal RequestResponse(ApplicationStoreMessage<T2, T3> outerInstance, TcpHeader request, TcpHeader response)
            {
                this.outerInstance = outerInstance;
                this.request = request;
                this.response = response;
            }

            public virtual TcpHeader Request
            {
                get
                {
                    return request;
                }

                set
                {
                    this.request = value;
                }
            }
            public virtual TcpHeader Response
            {
                get
                {
                    return response;
                }

                set
                {
                    this.response = value;
                }
            }
            /// <summary>
            /// Produces two CRLF-terminated lines, one for the request and one for the response.
            /// </summary>
            public override string ToString()
            {
                StringBuilder s = new StringBuilder();
                s.Append("REQUEST=[").Append(request).Append("]\r\n");
                s.Append("RESPONSE=[").Append(response).Append("]\r\n");
                return s.ToString();
            }
        }


        // ***************************************
        // PRIVATE FIELDS
        // ***************************************
        private readonly IList<GalviNia.message.Header<M, H>> listHeaders;

        /// <summary>
        /// Holds only the accepted request/response pairs, in send order. It is cleared at the
        /// start of each doProcess, so it reflects the latest run only.
        /// </summary>
        private readonly IList<RequestResponse<H, M>> listResponses;

        // ***************************************
        // PUBLIC METHODS
        // ***************************************
        /// <param name="listHeaders">
        ///            are the Message-Headers to be issued to core..can't be null! </param>
        public ApplicationStoreMessage(ApplicationContext context, IList<GalviNia.message.Header<M, H>> listHeaders) : base(context)
        {
            // The list reference is kept as given, so headers the caller adds or removes before
            // execute change what is sent.
            this.listHeaders = listHeaders;
            listResponses = new List<RequestResponse<H, M>>();
        }

        protected internal override CommandAccount Account
        {
            get { return new CommandAccount(); }
        }

        // ***************************************
        // PROTECTED METHODS
        // ***************************************
        protected internal override bool doProcess(EthernetBridge io, CommandAccount account, Logger logger)
        {
            listResponses.Clear();
            bool success = false;

            foreach (GalviNia.message.Header<M, H> message in listHeaders)
            {
                TcpTransportMessage body = null;

                // SmsHeader gets format id 2 and BinHeader gets format id 1. Any other header type
                // leaves body null and is logged and skipped without touching success.
                if ((object)message is SmsHeader)
                {
                    body = new TcpTransportMessage();
                    body.FormatID = 2;
                }
                else if ((object)message is BinHeader)
                {
                    body = new TcpTransportMessage();
                    body.FormatID = 1;
                }

                if (body == null)
                {
                    logger.error(string.Format("UNABLE TO ASSERT REQUEST FOR \"{0}\" HEADER! MESSAGE SKIPPED.", new object[] { message }), message);
                    continue;
                }
                body.Message = message;
                TcpHeader request = io.newTcpRequest(1, body);
                TcpHeader response = io.putTcpRequest<TcpMessage>(request, null);
                if (response != null)
                {
                    // success is overwritten by every header that gets a reply, so the result
                    // follows the last answered header. For three headers answered ok, failed, ok
                    // the result is true; if the third got no reply at all, the result stays false
                    // from the second.
                    success = response.ResponseSuccess;
                    if (success)
                    {
                        RequestResponse<H, M> reqres = new RequestResponse<H, M>(this, request, response);
                        listResponses.Add(reqres);
                        logger.debug(string.Format("REQUEST \"{0}\" CORRECTLY ASSERVED WITH RESULT \"{1}\"..", new object[] { request, response }), request, response);
                    }
                    else
                    {
                        logger.error(string.Format("ERRORS DURING ASSERVING REQUEST \"{0}\" DUE RESPONSE RESULT \"{1}\"..", new object[] { request, response }), request, response);
                    }
                }
                else
                {
                    logger.error(string.Format("ERRORS DURING ASSERVING REQUEST \"{0}\" DUE RESPONSE RESULT UNKNOW..", new object[] { request }), request);
                }
            }
            // Returns false when the list is empty or when no header received a reply.
            return success;
        }
	}
}
