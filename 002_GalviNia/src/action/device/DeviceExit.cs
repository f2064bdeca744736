/*
 * Handles an exit request by replying with the received header. The bridge is closed only when
 * that reply cannot be sent, and the context-based entry point ignores its context.
 */
using GalviNia.device;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.io;
using GalviNia.device.context;

namespace GalviNia.action.device
{
    public class DeviceExit<B> : DeviceResponse<B, BinMessage, BinHeader> where B : IDeviceBridge
    {
        public DeviceExit(DeviceInstance<B> instance, BinHeader header)
            : base(instance, header)
        {
        }

        public override void takeResponse(B bridge, Logger logger)
        {
            BinHeader hdr = this.getHeader<BinHeader, BinMessage>(typeof(BinHeader));
            // The message is fetched and discarded; only the header is used for the reply.
            this.getMessage<BinMessage, BinHeader>(typeof(BinMessage));
            logger.debug("RECEIVED BIN-EXIT!");
            if (!bridge.replyBinRequest(8, hdr))
            {
                logger.debug("CLOSING CONNECTION");
                bridge.close();
            }
        }

        public override void takeMessageResponse(B bridge, Logger logger, DeviceContext context)
        {
            this.takeResponse(bridge, logger);
        }
    }
}
