/*
 * Provides the shared lifecycle for client actions that talk to the core over an Ethernet bridge.
 * The constructor creates a new client instance with a fresh request id before the base type is
 * built. execute then registers the account the subclass supplies and runs the subclass's
 * doProcess only when registration succeeds. Afterwards it closes the bridge if it is still open,
 * sending an exit request first on the success path. Errors reports the inverse of the last run's
 * outcome.
 */
using System;

using ApplicationContext = GalviNia.application.ApplicationContext;
using ApplicationInstance = GalviNia.application.ApplicationInstance;
using ApplicationService = GalviNia.application.ApplicationService;
using EthernetBridge = GalviNia.io.ethernet.EthernetBridge;
using Logger = GalviNia.logger.Logger;
using GalviNia.message;
using GalviNia.service;
using GalviNia.account;
using TorneLor.utils;
using GalviNia.message.tcp;

namespace GalviNia.action.application
{
	
	public abstract class ApplicationAction<A>:Action<GalviNia.application.ApplicationInstance, GalviNia.application.ApplicationService, GalviNia.application.ApplicationContext>, ICommand where A:Account
	{
		
		/// <summary>
		/// How many msec to wait until core restarted...
		/// </summary>
		public const int RESTART_DELAY = 1000 * 3;
		
		protected internal abstract A Account{ get; }
		
		
		private bool errors;
		private bool running;
		
		/// <summary>
		/// getInstance is static because it must run before the base constructor, and each
		/// construction uses up one request id.
		/// </summary>
		public ApplicationAction(ApplicationContext context):base(getInstance(context))
		{
            Context = context;
		}
		
		public virtual bool Errors
		{
			get
			{
				return errors;
			}
			
		}
		
		override protected internal ServiceContext Context { get; }


        /// <summary>
        /// Registration uses the account as Account builds it at this moment. An exception thrown
        /// by doProcess is logged and counted as failure instead of being propagated.
        /// </summary>
        public virtual void execute()
        {
            Logger logger = Logger;
            bool success;
            running = true;
            A account = Account;
            success = putRegistration(account, 1, true);

            if (success)
            {
                EthernetBridge io = Ethernet;
                try
                {
                    success = doProcess(io, account, logger);
                }
                catch (Exception ex)
                {
                    logger.exception(ex);
                    success = false;
                }
                finally
                {
                    // The exit request is sent only while the bridge is still open, since
                    // doProcess may already have closed it.
                    if (io.Open)
                    {
                        putExitRequest();
                        io.close();
                    }
                }
            }
            else if (Ethernet.Open)
            {
                Ethernet.close();
            }
            errors = !success;
            running = false;
        }
		
		protected internal abstract bool doProcess(EthernetBridge io, A account, Logger logger);
		

		
		private static int? genRequestID()
		{
            // The lock on the open generic type is shared by every closed ApplicationAction<A>, so
            // actions of different account types take ids from the one counter in turn; the first
            // id issued is 1.
            lock (typeof(ApplicationAction<>))
            {
                return (ApplicationActionRequestCounter.Value = ApplicationActionRequestCounter.Value + 1);
            }
		}

		private static ApplicationInstance getInstance(ApplicationContext context)
		{
			return new ApplicationService(context).newClientInstance(ApplicationAction<A>.genRequestID(), null);
		}
		
	}
	
	/// <summary>
	/// The request-id indicates from which service instance the dispatching request was sent,
	/// never equals to 0; one counter is shared by all account types of ApplicationAction.
	/// </summary>
	internal static class ApplicationActionRequestCounter
	{
		internal static int Value = 0;
	}
}
