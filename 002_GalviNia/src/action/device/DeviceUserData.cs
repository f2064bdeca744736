/*
 * Answers a device user-data request by writing index 0 and the text "DATA" into the received
 * message and sending the same header back; it logs only when the send fails.
 */
using GalviNia.device;
using GalviNia.logger;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.io;
using System;
using GalviNia.device.context;

namespace GalviNia.action.device
{
    public class DeviceUserData<B> : DeviceResponse<B, GalviNia.message.bin.BinUserData,GalviNia.message.bin.BinHeader> where B : GalviNia.io.IDeviceBridge
    {
        #region Constructor
        public DeviceUserData(DeviceInstance<B> instance, BinHeader header) : base(instance, header)
        {
        }
        #endregion

        #region Bridge requests
        public override void takeResponse(B bridge, Logger logger)
        {
            logger.debug("TAKE RESPONSE OF BINBIRTH..");
            BinHeader header = getHeader<BinHeader, BinMessage>(typeof(BinHeader));
            BinUserData binUserDataDatagram = (BinUserData)getMessage<BinMessage, BinHeader>(typeof(BinUserData));
            // Index and Data are set on the message read from the header, which is the object the
            // reply carries.
            binUserDataDatagram.Index = 0;
            binUserDataDatagram.Data = "DATA";
            if (!bridge.replyBinRequest(8, header))
            {
                logger.error(String.Format("ERRORS DURING SENDING MESSAGE \"{0}\"..", header), header);
            }
        }

        /// <summary>
        /// The device context is not consulted, so context requests and plain requests get the same
        /// fixed reply.
        /// </summary>
        public override void takeMessageResponse(B bridge, GalviNia.logger.Logger logger, GalviNia.device.context.DeviceContext context)
        {
            takeResponse(bridge, logger);
        }
        #endregion
    }
}
