/*
 * Forwards a binary request carried inside a TCP transport message to a device and returns the
 * device's reply in the same transport message. Firmware and track-reading requests are handed to
 * GatewayFirmware and GatewayTrackMeasure, which run their own exchange, so null is returned and
 * ReplyClosing is turned off. Other requests are logged with their message class and modifier,
 * sent with putBinRequest, and the response header replaces the original content.
 */
using System;
using GalviNia.device;
using GalviNia.gateway;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.tcp;
using GalviNia.service;
using GalviNia.utility;
using GalviNia.message.id;

namespace GalviNia.action.gateway
{

    public class GatewayTransportMessage : GatewayResponse<TcpTransportMessage>
    {
        public GatewayTransportMessage(GatewayInstance<DeviceConnector, GatewayContext> instance, TcpHeader header)
            : base(instance, header, true)
        {
        }

        protected internal override Type MessageClass
        {
            get
            {
                return typeof(TcpTransportMessage);
            }
        }

        protected internal override TcpMessage getResponse(ServiceBridge io, TcpTransportMessage input, Device device, Logger logger)
        {
            if (!input.hasFormat(1))
            {
                // HEADER ONLY MESSAGE: DISCARDED!
                return null;
            }

            TcpMessage result = null;
            BinHeader binHdr = input.getContent<BinHeader>();

            if (binHdr.hasOperationID(105))
            {
                logger.info("FOUND BINFIRMWARE STREAMING-READING REQUEST, APPLYING FIRMWARE SPECIAL POLICY..");
                // The exchange is left to the streaming handler; this method yields no result of
                // its own and clears ReplyClosing.
                new GatewayFirmware(this.Instance, this.Header, null, false).takeResponse();
                result = null;
                this.ReplyClosing = false;
            }
            else if (binHdr.hasOperationID(104))
            {
                logger.info("FOUND BINTRACKREADING STREAMING-COLLECTING REQUEST, APPLYING TRACK READING SPECIAL POLICY..");
                new GatewayTrackMeasure(this.Instance, this.Header, null).takeResponse();
                result = null;
                this.ReplyClosing = false;
            }
            else
            {
                if (binHdr.hasOperationID(102))
                {
                    // For operation 102 the sampler configuration is passed through its blow
                    // method before it is forwarded.
                    binHdr.getContent<BinSamplerConfiguration>().blow();
                    logger.info("BLOWING SAMPLER-CONFIGURATION DUE DICKY CONFIGURATION-MASK");
                }

                string messageClass = null;
                string modifierValue = null;
                // The modifier name is for logging only. The checks run in the order EXECUTE, GET,
                // SET, VERIFY, the first match wins, and "UNKNOW" stays if none match.
                if (binHdr.Modifier != null)
                {
                    modifierValue = "UNKNOW";
                    if (binHdr.hasModifier(GalviNia.message.id.IModifier.MODIFIER_EXECUTE))
                        modifierValue = "EXECUTE";
                    else if (binHdr.hasModifier(GalviNia.message.id.IModifier.MODIFIER_GET))
                        modifierValue = "GET";
                    else if (binHdr.hasModifier(GalviNia.message.id.IModifier.MODIFIER_SET))
                        modifierValue = "SET";
                    else if (binHdr.hasModifier(GalviNia.message.id.IModifier.MODIFIER_VERIFY))
                        modifierValue = "VERIFY";
                }

                if (binHdr.Message != null)
                {
                    messageClass = binHdr.Message.GetType().Name;
                    messageClass = messageClass.ToUpper();
                }

                logger.info("FOUND {0} ({1}) REQUEST-RESPONSE REQUEST, APPLYING NORMAL POLICY..",
                        messageClass,
                        modifierValue);

                // A closed device gets nothing forwarded and the call returns null.
                if (!device.Open)
                {
                    logger.error("DEVICE \"{0}\" ALREADY DISCONNECTED!", device);
                    return null;
                }

                // Operation 0 with message type 64 closes the device connection with close(false)
                // and forwards nothing.
                if (binHdr.hasOperationID(0) && binHdr.hasMessageType(64))
                {
                    logger.info("REQUESTED FORCEFULLY CLOSING DEVICE COMMUNICATION WITHOUT BIN-EXIT!");
                    logger.debug(device.close(false), "CLOSE DEVICE COMMUNICATION");
                    return null;
                }

                // Null here means the device gave no confirmation; the caller then gets null
                // instead of a response.
                BinHeader binResponse = device.putBinRequest<BinMessage>(binHdr, null);
                if (binResponse == null)
                {
                    logger.error("UNABLE TO RECEIVE REQUEST CONFIRMATION DUE PREVIOUS ERRORS!");
                    return null;
                }

                if (binResponse.ResponseSuccess)
                {
                    logger.info("REQUEST CORRECTLY PROCESSED BY DEVICE.");
                    // After a successful SET the thread sleeps 2123 ms before returning; the log
                    // line says the device memory may still be busy.
                    if (binHdr.ModifierSet)
                    {
                        logger.info("START WAITING DUE SET MODIFIER FOUND...MEMORY COULD BE BUSY!");
                        TorneLor.utility.MonitorUtility.sleeping(2123);
                    }
                }
                else
                    logger.error("REQUEST RESPONSE FAILURE BY DEVICE");

                // The response replaces the content even when ResponseSuccess is false, so the
                // caller also receives failures.
                input.Message = binResponse;
                result = input;
            }

            return result;
        }
    }
}
