/*
 * Base for device-side handlers that each answer one received binary request. It keeps the request
 * header, chooses between a plain reply and a reply driven by the device context, and gives typed
 * access to the header and its message. Subclasses implement the two abstract take methods, which
 * receive the instance bridge and the logger.
 */
using System;
using GalviNia.io;
using GalviNia.device;
using GalviNia.logger;
using GalviNia.device.context;
using GalviNia.message;
using GalviNia.message.bin;

namespace GalviNia.action.device
{
    public abstract class DeviceResponse<B, T, TH> : GalviNia.action.Action<GalviNia.device.DeviceInstance<B>, GalviNia.device.DeviceService<B>, GalviNia.device.context.DeviceContext>, IDeviceResponse where B : GalviNia.io.IDeviceBridge where T : GalviNia.message.bin.BinMessage where TH : GalviNia.message.bin.BinHeader
    {
        /// <summary>
        /// The request header this handler answers; subclasses read it back through getHeader and
        /// send it as the reply.
        /// </summary>
        private readonly BinHeader header;

        
        public abstract void takeResponse(B bridge, Logger logger);

        public abstract void takeMessageResponse(B bridge, Logger logger, DeviceContext context);

        #region Constructor
        public DeviceResponse(DeviceInstance<B> instance, BinHeader header) : base(instance)
        {
            this.header = header;
        }
        #endregion
        public void takeResponse()
        {
            takeResponse(Instance.Bridge, Logger);
        }

        /// <summary>
        /// A null listener falls back to the reply that needs no device context.
        /// </summary>
        public void takeDeviceResponse(IDeviceContextListener listener)
        {
            if(listener == null)
            {
                takeResponse();
                return;
            }
            DeviceContext context = listener.getDeviceContext(header.MessageClass);
            takeMessageResponse(Instance.Bridge, Logger, context);
        }

        /// <summary>
        /// Convert.ChangeType returns an object that is not IConvertible only when its runtime type
        /// equals the requested type, and throws InvalidCastException otherwise, so headerClass
        /// must match the header's type exactly.
        /// </summary>
        public virtual T getHeader<T, TT>(Type headerClass) where T : Header<TT, T> where TT : Message<T, TT>
        {
            return (T) Convert.ChangeType(header, headerClass);
        }

        public virtual T getMessage<T, TT>(Type messageClass) where T : Message<TT, T> where TT : Header<T, TT>
        {
            Logger logger = Logger;
            T output = default(T);
            try
            {
                output = (T)Convert.ChangeType(header.Message, messageClass);
                
            }
            catch (Exception e)
            {
                // If throwException returns instead of throwing, the method yields default(T),
                // which is null for a reference type.
                logger.exception(e);
                logger.throwException("CLASS CAST EXCEPTION REQUIRED" + String.Format(" \"{0}\" BUT WAS \"{1}\"", messageClass.FullName, header.Message.GetType().FullName), messageClass.FullName, header.Message.GetType().FullName);
            }
            return output;
        }
    }
}
