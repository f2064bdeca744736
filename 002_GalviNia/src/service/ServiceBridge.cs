/*
 * Socket bridge for each served client, with a switch that sends binary requests through
 * putCoreRequest instead of the inherited path.
 */
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using Sockets.Plugin.Abstractions;
using System;
using GalviNia.message.tcp;

namespace GalviNia.service
{
    public class ServiceBridge:EthernetBridge
    {

        private bool coreBridge;

        public ServiceBridge(Logger logger, ITcpSocketClient socket):base(logger,socket)
        {
            this.coreBridge = false;
        }

        public virtual bool CoreBridge
        {
            get { return coreBridge; }
            set { coreBridge = value; }
        }

        /// <summary>
        /// With CoreBridge false (the default), the inherited EthernetBridge path is used. When it
        /// is true, the BinHeader of putCoreRequest's result is returned, or null if that result is
        /// null.
        /// </summary>
        public override BinHeader putBinRequest<M>(BinHeader request, Type messageClass)
        {
            BinHeader response = null;
            if (!coreBridge)
            {
                response = base.putBinRequest<M>(request, messageClass);
            }
            else
            {
                response = putCoreRequest(request)?.BinHeader;
            }
            return response;
        }

    }
}
