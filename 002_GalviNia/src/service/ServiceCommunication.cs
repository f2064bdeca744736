/*
 * Base class for a TCP service that accepts connections in an endless loop and turns each one into
 * a ClientInstance running on a long-running task. getClientInstance is the factory that the
 * bridge's accept calls. It applies the context's localhost policy and MaxThreads limit, registers
 * the new instance in listClients under a generated request ID and starts its run method. The
 * instance removes itself through removeClientInstance when its serving loop ends, which frees a
 * slot under the limit.
 */
using GalviNia.action;
using GalviNia.io;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.service;
using GalviNia.utility;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.ExceptionServices;
using Sockets.Plugin.Abstractions;
using TorneLor.util;
using TorneLor.utility;
using GalviNia.message.tcp;

namespace GalviNia.service
{
    public abstract class ServiceCommunication<S, I, T> : EthernetService, IClientFactory<T, S, I> where S : ServiceContext where I : ClientInstance<T, S, I> where T : ServiceCommunication<S, I, T>
    {

        public const int SERVICE_SLEEP = 10000;

        /// <summary>
        /// Live client instances keyed by request ID; its size is what MaxThreads limits, and both
        /// methods that change it hold the lock on this.
        /// </summary>
        private readonly HashMap<int?, ClientInstance<T, S, I>> listClients = new HashMap<int?, ClientInstance<T, S, I>>();

        private readonly S context;

        /// <param name="sourceID">
        ///            source id per il servizio </param>
        /// <param name="filename">
        ///            il nome del logger </param>
        /// <param name="port">
        ///            la porta sulla quale attendere le connessioni </param>
        /// <param name="context">
        ///            il contesto </param>
        protected ServiceCommunication(int sourceID, string filename, int port, S context) : base(sourceID, filename, port)
        {
            this.context = context;
        }

        protected internal override string Version
        {
            get { return "2.0.1"; }
        }

        public virtual S Context
        {
            get { return context; }
        }

        public abstract string Hello { get; }

        /// <summary>
        /// Explicit interface implementation that forwards to the virtual overload, so subclasses
        /// override only one method.
        /// </summary>
        ClientInstance<T, S, I> IClientFactory<T, S, I>.getClientInstance(ITcpSocketClient client)
        {
            return getClientInstance(client);
        }

        public virtual I getClientInstance(ITcpSocketClient client)
        {
            Logger logger = Logger;
            I clientInstance = default(I);
            try
            {
                // The count check and the insert hold the same lock as removeClientInstance.
                lock (this)
                {
                    if (context.OnlyLocalhost && !isLocalhost(client))
                    {
                        logger.error(string.Format("CLIENT {0} FORCEFULLY REJECTED DUE LOCALHOST POLICY VIOLATION!", new object[]{client}), new object[]{client});
                        // Rejected clients are disconnected and get no instance.
                        client.DisconnectAsync();
                    }
                    else if (context.MaxThreads <= 0 || listClients.Count < context.MaxThreads)
                    {
                        // MaxThreads of zero or less means no limit (the context default is -1).
                        // With MaxThreads 4 and four live clients, a fifth connection falls to the
                        // else branch and is disposed.
                        int? requestID = genRequestID();
                        clientInstance = newClientInstance(requestID, client);
                        listClients[requestID] = clientInstance;
                        // The insert happens under the lock before the task starts, so the
                        // instance's own removal cannot come before it.
                        System.Threading.Tasks.Task.Factory.StartNew(clientInstance.run, System.Threading.Tasks.TaskCreationOptions.LongRunning);
                    }
                    else
                    {
                        logger.error(string.Format("CLIENT {0} FORCEFULLY REJECTED DUE MAX THREADS {1} EXCEEDED!", new object[]{client, context.MaxThreads}), new object[]{client, context.MaxThreads});
                        client.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                logger.exception(e);
                logger.throwException(string.Format("UNABLE TO SERVE REQUEST {0} DUE EXCEPTION", new object[]{client}), new object[]{client});
            }
            // Null (the default of I) when the client was rejected.
            return clientInstance;
        }

        public abstract I newClientInstance(int? requestId, ITcpSocketClient socket);

        protected internal override void doProcess(Logger logger)
        {
            EthernetBridge io = Ethernet;
            bool exit = false;
            while (!exit)
            {
                logger.debug("WAITING FOR CONNECTION..", new object[0]);
                // Each accept hands one connection to this factory together with the Hello text;
                // nothing inside the loop ends it, so it stops only if accept throws.
                io.accept<T, S, I>(ServerPort, this, Hello);
            }
        }

        /// <summary>
        /// Holds the lock on this, as the count check and insert in getClientInstance do.
        /// </summary>
        protected internal virtual void removeClientInstance(int? requestID)
        {
            lock (this)
            {
                listClients.Remove(requestID);
                Logger.debug(string.Format("REMOVED CLIENT-INSTANCE {0} FROM MAP, REMAINING {1}..", new object[]{requestID, listClients.Count}), new object[]{requestID, listClients.Count});
            }
        }
    }

}
