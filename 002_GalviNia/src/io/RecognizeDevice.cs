/*
 * Runs the first exchange with a device that has just connected over TCP, checking whether it
 * identifies itself correctly. run wraps the socket in an EthernetBridge, sends one BinBirth
 * request and checks the device ID, MAC address and firmware version in the reply. If all three
 * are valid, the birth data and the socket go to the device manager. Otherwise the bridge is
 * closed. Any exception also closes the bridge and is logged.
 */
using TorneLor.id;
using GalviNia.io.ethernet;
using GalviNia.logger;
using GalviNia.message.bin;
using Sockets.Plugin;
using System;

namespace GalviNia.io
{
    public class RecognizeDevice : IMonitorable
    {
        private readonly Logger logger;
        private readonly IDeviceManager manager;
        private readonly TcpSocketClient socket;

        public RecognizeDevice(TcpSocketClient socket, Logger logger, IDeviceManager manager)
        {
            this.socket = socket;
            this.logger = logger;
            this.manager = manager;
        }

        /// <summary>
        /// Always reports working, whatever state run is in.
        /// </summary>
        public bool Working => true;

        /// <summary>
        /// Does nothing and reports success; run does not check any kill request.
        /// </summary>
        public bool forcefullyKill()
        {
            return true;
        }

        public virtual void execute()
        {
        }

        /// <summary>
        /// Handles one incoming connection synchronously and returns once the device is handed to
        /// the manager or the bridge is closed.
        /// </summary>
        public void run()
        {
            EthernetBridge bridge = new EthernetBridge(logger, socket);

            try
            {
                BinBirth binBirth = null;
                logger.debug($@"RECOGNIZING DEVICEBRIDGE ""{bridge}"" ON DEVICE-MONITOR-GATEWAY..", bridge);
                bool isDeviceIDMismatch = false;
                bool isMacAddressMismatch = false;
                bool isFirmwareMismatch = false;
                bool isCorrectlyRecognized = false;

                // The request carries an empty BinBirth with SenderTime left null. The reply is
                // read as BinBirth content.
                BinHeader getBinRequest = bridge.getGetBinHeader(new BinBirth { SenderTime = null }, 1);
                BinHeader binResponse = bridge.putBinRequest<BinBirth>(getBinRequest, typeof(BinBirth));
                if (binResponse != null)
                {
                    binBirth = binResponse.getContent<BinBirth>();
                    // The null-conditional checks also catch a reply with no content: if binBirth
                    // is null, all three flags are set. A zero or negative value counts as
                    // invalid, so DeviceID 0 is rejected just like a missing one.
                    if (binBirth?.DeviceID == null || binBirth.DeviceID <= 0)
                        isDeviceIDMismatch = true;
                    if (binBirth?.MacAddress == null || binBirth.MacAddress <= 0)
                        isMacAddressMismatch = true;
                    if (binBirth?.FirmwareVersion == null || binBirth.FirmwareVersion <= 0)
                        isFirmwareMismatch = true;

                    if (!isDeviceIDMismatch && !isFirmwareMismatch && !isMacAddressMismatch)
                    {
                        isCorrectlyRecognized = true;
                    }
                }

                // No reply leaves isCorrectlyRecognized false, so the close below still runs after
                // this message.
                if (binResponse == null)
                {
                    logger.error($@"RECOGNIZING DEVICEBRIDGE ""{bridge}"" MISMATCH DUE BIRTH RESPONSE NOT RECEIVED!", bridge);
                }
                else if (!isCorrectlyRecognized)
                {
                    logger.error($@"RECOGNIZING DEVICEBRIDGE ""{bridge}"" MISMATCH DUE BIRTH RESPONSE FORMAT ERRORS!", bridge);

                    if (isDeviceIDMismatch)
                        logger.error("UNKNOW DEVICEID VALUE!");
                    if (isMacAddressMismatch)
                        logger.error("UNKNOW MACADDRESS VALUE!");
                    if (isFirmwareMismatch)
                        logger.error("UNKNOW FIRMWARE VALUE!");
                }
                else
                {
                    logger.info($@"WELCOME DEVICE ""{binBirth.DeviceID}"".", binBirth.DeviceID);
                    logger.info($@"DEVICE {binBirth.DeviceID} CORRECTLY CONNECTED AT DEVICE-MONITOR-GATEWAY", binBirth.DeviceID);

                    // On success the bridge stays open and the same socket is passed to the
                    // manager.
                    this.manager.onDeviceConnect(binBirth, this.socket);
                }

                if (!isCorrectlyRecognized)
                {
                    logger.error($@"FORCEFULLY CLOSING BRIDGE ""{bridge}"" DUE PREVIOUS ERRORS!", bridge);
                    bridge.close();
                }
            }
            catch (Exception e)
            {
                // The bridge is closed before logging, so the connection is dropped even if
                // logging throws.
                bridge.close();
                logger.exception(e);
                logger.error("FORCEFULLY CLOSING INCOMING DEVICE CONNECTION DUE PREVIOUS ERRORS!");
            }
        }

    }
}
