/*
 * Base for server synchronization operations: execute runs the subclass's doSync, turns any
 * exception into a generic operation error and always signals completion. The constructor chooses
 * the database manager. sendRevision announces the client revision and charset. putTxtRequest
 * sends one message over the shared bridge and reduces closed, missing, failure and exception
 * replies to null, so subclasses test a single value.
 */
using System;
using System.Text;
using FidoUniversal.db;
using GalviNia.io.ethernet;
using GalviNia.message;
using GalviNia.message.txt;
using GalviNia.message.rrj;
using GalviNia.logger;
using FidoUniversal.domain;
using TorneLor.utility;

namespace FidoUniversal.core.operation.synchronization.server
{
    /// <summary>
    /// Classe di sincronizzazione di un elemento verso un server
    /// </summary>
    public abstract class SyncServer<I> : BaseOperation
        where I : TxtMessage
    {
        private const int OPERATION_ERROR_GENERIC = 1;
        private const string FIDO_REVISION_TXT = "4.0.0";
        private const int REVISION_THIRD = 2;

        public EthernetBridge serverBridge;

        public readonly DomainDatabaseManager currentDS;


        /// <summary>
        /// A domainName selects a dedicated DomainDatabaseManager; without one, the context's
        /// shared manager is used.
        /// </summary>
        public SyncServer(CoreContext context, EthernetBridge bridge, String domainName = null) : base(context)
        {
            this.serverBridge = bridge;

            if (domainName != null)
                this.currentDS = new DomainDatabaseManager(domainName, false);
            else
                this.currentDS = this.context.domainDatabaseManager;
        }

        /// <summary>
        /// An exception leaves ret false and sets operationError. onComplete runs in every case,
        /// after doSync has sent its own completion report.
        /// </summary>
        public override bool execute()
        {
            bool ret = false;

            try
            {
                ret = doSync();
            }
            catch (Exception)
            {
                this.operationError = OPERATION_ERROR_GENERIC;
            }
            finally
            {
                this.listener.onComplete();
            }

            return ret;
        }

        protected abstract bool doSync();


        /// <summary>
        /// Metodo per l'invio della revision
        /// </summary>
        /// <returns>true nel caso in cui la revision ha ricevuto una risposta positiva</returns>
        protected internal bool sendRevision()
        {
            bool validRevision = true;

            Logger logger = context.Logger;

            logger.debug("SENDING FIDO2 REVISON %s", FIDO_REVISION_TXT);

            TxtRevision revision = new TxtRevision();

            revision.ProductID = IApplicationName.FIDO_C_ID;

            // The revision text is turned into a number by RevisionUtility, with REVISION_THIRD
            // passed along.
            revision.Revision = RevisionUtility.getRevisionFromText(FIDO_REVISION_TXT, REVISION_THIRD);

            try
            {
                // If the encoding lookup throws, the exception is swallowed and Charset stays
                // unset while the revision is still sent.
                revision.Charset = Encoding.GetEncoding("ISO-8859-1").WebName;
            }
            catch (Exception) { }

            TxtHeader txtAck = putTxtRequest(revision, "REVISION");

            // A null reply and a reply without ResponseSuccess are both treated as a refused
            // revision.
            if (txtAck == null || !txtAck.ResponseSuccess)
            {
                logger.error("ERRORS RECEIVING FIDO2 REVISON RESPONSE FOR POINTS SYNCHRONIZATION !");
                validRevision = false;
            }
            else
                logger.debug("REVISION CORRECTLY SENT !");

            return validRevision;
        }

        /// <summary>
        /// As written, both return true without touching the bridge.
        /// </summary>
        protected internal bool OpenCommunication()
        {
            return true;
        }

        protected internal bool CloseCommunication()
        {
            return true;
        }

        protected internal TxtHeader putTxtRequest<M>(M message, String description) where M : TxtMessage
        {
            Logger logger = this.getLogger();

            // A closed bridge yields null without sending, the same result as a failed exchange.
            if (!this.serverBridge.Open)
            {
                logger.error("UNABLE TO OPEN COMMUNICATION DUE PREVIOUSLY CLOSED!");
                return null;
            }

            Type messageClass = typeof(M);

            TxtHeader txtRequest = this.serverBridge.newTxtRequest(message);

            // with validation REVISION_ACK
            TxtHeader txtResponse = this.serverBridge.putTxtRequest<M>(txtRequest, messageClass);

            // Failure and exception replies are nulled here, so callers never see them and only
            // check for null.
            if (txtResponse == null)
                logger.error("RECEIVED MISMATCHED %s RESPONSE BY SERVER", description);
            else if (txtResponse.ResponseFailure)
            {
                logger.error("RECEIVED MISMATCHED %s RESPONSE BY SERVER DUE FAILURE RESPONSE \"%s\"", description, txtResponse);
                txtResponse = null;
            }
            else if (txtResponse.ResponseException)
            {
                logger.error("RECEIVED MISMATCHED %s RESPONSE BY SERVER DUE EXCEPTION RESPONSE \"%s\"", description, txtResponse);
                txtResponse = null;
            }
            else
                logger.info("%s SUCCESSFULLY RECEIVED BY SERVER.", description);

            return txtResponse;
        }

        protected internal Logger getLogger()
        {
            return this.context.Logger;
        }
    }
}
