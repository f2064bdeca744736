/*
 * Adapts the generic core response hook so that subclasses get an application bridge, a gateway
 * bridge and the device account, and turns any exception they raise into a logged null reply.
 */
using System;
using GalviNia.message.tcp;
using GalviNia.logger;
using GalviNia.service;
using GalviNia.account;
using GalviNia.io.ethernet;

namespace GalviNia.action.core
{
    public abstract class CoreApplicationResponse<T> : CoreResponse<T> where T : TcpMessage
    {
        #region Constructor
        protected CoreApplicationResponse(GalviNia.core.CoreInstance instance, TcpHeader header, bool replyClosing) : base(instance, header, replyClosing)
        {
        }
        #endregion


        protected internal abstract TcpMessage getResponse(T input, EthernetBridge application, EthernetBridge gateway, DeviceAccount device, Logger logger);

        /// <summary>
        /// The incoming bridge is cast to EthernetBridge outside the try block, so a bridge of
        /// another type fails here with InvalidCastException instead of being logged.
        /// </summary>
        protected internal override TcpMessage getResponse(ServiceBridge bridge, T input, Logger logger)
        {
            TcpMessage output = null;

            EthernetBridge application = (EthernetBridge)bridge;
            EthernetBridge gateway = Instance.Gateway;
            // The gateway is created once and stored on the instance, so later responses on the
            // same instance reuse it and the subclass never receives a null gateway.
            if (gateway == null)
            {
                gateway = new EthernetBridge(logger);
                Instance.Gateway = gateway;
            }

            DeviceAccount device = Instance.Device;
            try
            {
                output = getResponse(input, application, gateway, device, logger);
            }
            catch (Exception e)
            {
                logger.exception(e);
                logger.error(String.Format("ERRORS DURING ASSERTING REQUEST \"{0}\" FROM", GetType().Name) + String.Format(" APPLICATION \"{0}\" TO GATEWAY \"{1}\" FOR DEVICE \"{2}\"", application, gateway, device), GetType().Name, application, gateway, device);
                output = null;
            }
            return output;
        }
    }
}
