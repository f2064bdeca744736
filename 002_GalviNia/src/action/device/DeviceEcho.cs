/*
 * Replies to an echo request by sending the received header straight back through the bridge, and
 * logs an error if that reply fails; the context-based entry point ignores its context and does
 * the same.
 */
using GalviNia.device;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.io;
using GalviNia.device.context;

namespace GalviNia.action.device
{
    public class DeviceEcho<B> : DeviceResponse<B, BinMessage, BinHeader>, IDeviceEcho<B> where B : IDeviceBridge
    {
        public DeviceEcho(DeviceInstance<B> instance, BinHeader header)
            : base(instance, header)
        {
        }

        public override void takeResponse(B bridge, Logger logger)
        {
            BinHeader hdr = this.getHeader<BinHeader, BinMessage>(typeof(BinHeader));
            // The message is fetched as a plain BinMessage only so it can appear in the log lines.
            BinMessage bin = this.getMessage<BinMessage, BinHeader>(typeof(BinMessage));
            logger.debug("TAKE RESPONSE OF BINECHO OF MESSAGE \"{0}\"..", bin);

            if (!bridge.replyBinRequest(8, hdr))
                logger.error("ERRORS DURING REPLY ECHO \"{0}\" OF CLASS {1}..", bin, bin.GetType().FullName);
        }

        public override void takeMessageResponse(B bridge, Logger logger, DeviceContext context)
        {
            this.takeResponse(bridge, logger);
        }
    }
}
