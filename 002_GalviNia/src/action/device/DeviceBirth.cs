/*
 * Answers a device birth request by filling the birth message with a device ID, MAC address,
 * firmware version and the current time, registering a device account with the bridge, and
 * replying with the received header. takeResponse takes these values from static fields that a SET
 * request overwrites, so they persist between requests. takeMessageResponse takes them from the
 * supplied DeviceContext and stores nothing.
 */
using System;
using GalviNia.account;
using GalviNia.device;
using GalviNia.device.context;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.status;
using GalviNia.utility;

namespace GalviNia.action.device
{
    public class DeviceBirth<B> : DeviceResponse<B, BinBirth, BinHeader>, IDeviceBirth<B> where B : IDeviceBridge
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so every DeviceBirth with
        /// the same B shares these values; takeResponse replaces the ID and MAC address when a
        /// request carries the SET modifier.
        /// </summary>
        public static int? DEVICE_ID = 1772;
        public static int? MAC_ADDRESS = 1772;
        public static int? FIRMWARE = 100;

        public DeviceBirth(DeviceInstance<B> instance, BinHeader header)
            : base(instance, header)
        {
        }

        public override void takeResponse(B bridge, Logger logger)
        {
            logger.debug("TAKE RESPONSE OF BINBIRTH..");

            BinHeader hdr = this.getHeader<BinHeader, BinMessage>(typeof(BinHeader));
            BinBirth birth = (BinBirth)this.getMessage<BinMessage, BinHeader>(typeof(BinBirth));

            // With SET, the incoming IDs become the stored ones. Without it, the birth message is
            // overwritten with whatever was stored last, so the reply carries the shared values.
            if (hdr.ModifierSet)
            {
                DeviceBirth<B>.DEVICE_ID = birth.DeviceID;
                DeviceBirth<B>.MAC_ADDRESS = birth.MacAddress;
            }

            birth.DeviceID = DeviceBirth<B>.DEVICE_ID;
            birth.MacAddress = DeviceBirth<B>.MAC_ADDRESS;
            birth.FirmwareVersion = DeviceBirth<B>.FIRMWARE;
            birth.SenderTime = DateTime.Now;

            getDeviceAccount(bridge, birth);

            if (!bridge.replyBinRequest(8, hdr))
                logger.error("ERRORS DURING SENDING MESSAGE \"{0}\"..", hdr);
        }

        public override void takeMessageResponse(B bridge, Logger logger, DeviceContext context)
        {
            logger.debug("TAKE RESPONSE OF BINBIRTH..");

            BinHeader hdr = this.getHeader<BinHeader, BinMessage>(typeof(BinHeader));
            BinBirth birth = (BinBirth)this.getMessage<BinMessage, BinHeader>(typeof(BinBirth));

            // The context values are the defaults here and are replaced only in these locals,
            // never written back to the context.
            int? deviceID = context.DeviceID;
            int? macAddress = context.MacAddress;
            if (hdr.ModifierSet)
            {
                deviceID = birth.DeviceID;
                macAddress = birth.MacAddress;
            }

            birth.DeviceID = deviceID;
            birth.MacAddress = macAddress;
            birth.FirmwareVersion = context.FirmwareVersion;
            birth.SenderTime = DateTime.Now;

            getDeviceAccount(bridge, birth);

            if (!bridge.replyBinRequest(8, hdr))
                logger.error("ERRORS DURING SENDING MESSAGE \"{0}\"..", hdr);
        }

        /// <summary>
        /// Copies the birth fields into a new account and hands it to populateAccount. SenderTime
        /// is set just before each call, so .Value always has a value here. Both callers discard
        /// the returned account.
        /// </summary>
        private DeviceAccount getDeviceAccount(IDeviceBridge bridge, BinBirth birth)
        {
            DeviceAccount devAcc = new DeviceAccount();
            devAcc.DeviceID = birth.DeviceID;
            devAcc.MacAddress = birth.MacAddress;
            devAcc.FirmwareVersion = birth.FirmwareVersion;
            devAcc.DeviceTime = birth.SenderTime.Value;

            bridge.populateAccount(devAcc);

            return devAcc;
        }
    }
}
