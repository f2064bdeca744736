/*
 * Exit message with no fields of its own. Its operation number comes from Message<BinHeader,
 * BinMessage>.EXIT, and its device response is a DeviceExit built from the instance and the
 * header.
 */
using GalviNia.action;
using GalviNia.action.device;
using GalviNia.device;
using GalviNia.encode.annotation;
using GalviNia.utility;

namespace GalviNia.message.bin
{
    public class BinExitMessage : BinMessage
    {

        public override int? OperationID
        {
            get
            {
                // Taken from the shared constant rather than written as a literal like in the
                // other messages.
                return Message<BinHeader, BinMessage>.EXIT;
            }
        }

        public override IDeviceResponse getDeviceResponse<B>(DeviceInstance<B> instance)
        {
            return new DeviceExit<B>(instance, header);
        }

        public override void blow()
        {
            ClassUtility.blow(this);
        }

    }
}
