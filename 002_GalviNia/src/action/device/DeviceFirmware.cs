/*
 * Receives firmware over the bridge as blocks, each made of page sequences that end with a closing
 * message, and answers every sequence with its success and failure counts. A sequence with
 * failures is received again. A clean sequence leads to the next block or to an EXECUTE message,
 * which is acknowledged before the bridge is closed. Every tenth page counted across all instances
 * with the same B is rejected on purpose, so the retry path is exercised.
 */
using System;
using System.Collections.Generic;
using TorneLor.utility;
using GalviNia.account;
using GalviNia.device;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.device.context;

namespace GalviNia.action.device
{
    public class DeviceFirmware<B> : DeviceResponse<B, BinFirmware, BinHeader> where B : IDeviceBridge
    {
        /// <summary>
        /// Rejection period: a page is rejected whenever the shared page counter reaches a multiple
        /// of this value.
        /// </summary>
        private const int ERRORS = 10;

        /// <summary>
        /// Shared by all instances with the same B and never reset, so rejections continue across
        /// sequences, blocks and connections.
        /// </summary>
        private static int packages;

        public DeviceFirmware(DeviceInstance<B> instance, BinHeader header)
            : base(instance, header)
        {
        }

        public override void takeResponse(B bridge, Logger logger)
        {
            logger.debug("TAKE RESPONSE OF BINFIRMWARE..");

            BinHeader respHdr = null, hdr = this.getHeader<BinHeader, BinMessage>(typeof(BinHeader));
            // Each pass handles one firmware block. hdr is set to null only after an EXECUTE
            // message, which ends the method.
            while (hdr != null)
            {
                int successes = -1;
                int failures = -1;
                // This local count shadows the static field of the same name; the static one is
                // reached through DeviceFirmware<B>.packages.
                int packages = -1;

                int flush = 0;
                BinFirmware form = null;
                // Repeats the sequence until one is confirmed with zero failures. respHdr starts
                // null, so the first pass always runs.
                while (failures != 0 || respHdr == null)
                {
                    if (hdr.hasModifier(IModifier.MODIFIER_EXECUTE))
                    {
                        respHdr = hdr;
                        break;
                    }

                    successes = 0;
                    failures = 0;
                    packages = 0;

                    // flush++ is passed as an extra, unformatted argument only to advance the
                    // counter, so successive attempts log 1, 2, 3.
                    logger.debug("START OF FIRMWARE SEQUENCE #{0}..", flush + 1, flush++);

                    while (bridge.Open
                            && hdr != null
                            && hdr.hasMessageType(2))
                    {
                        form = hdr.getContent<BinFirmware>();
                        packages++;
                        DeviceFirmware<B>.packages++;

                        // Example: with the shared counter at 17 and a sequence of five pages, the
                        // page that brings it to 20 is rejected. That gives four successes and one
                        // failure, so the sequence must be received again.
                        if (DeviceFirmware<B>.packages % ERRORS == 0)
                        {
                            failures++;
                            logger.error("SIMULATING ERROR MESSAGE! " +
                                    "REJECTING FIRMWARE PAGE NUMBER {0}..", form.PageNumber);
                            hdr.MessageType = 64;
                            form.ListAddresses = null;
                            if (!bridge.putBinMessage(hdr))
                                logger.error("ERRORS REJECTING FIRMWARE MESSAGE \"{0}\"..", hdr);
                        }
                        else
                        {
                            successes++;
                            IList<BinFirmwareAddress> addresses = form.ListAddresses;
                            logger.debug("FIRMWARE PAGE NUMBER {0} " +
                                    "CORRECTLY RECEIVED WITH {1} ADDRESSES.", form.PageNumber, addresses.Count);
                            foreach(var firmware in addresses)
                            {
                                logger.debug("FIRMWARE ADDRESS 0x{0} " +
                                        "OF TYPE {1} HAS {2} VALUES",
                                        firmware.Address.Value.ToString(),
                                        firmware.FirmwarePage,
                                        firmware.Page.valuesSize());
                            }
                        }

                        // Reads the next header; a message of type 4 closes the sequence and is
                        // handled after the loop.
                        hdr = bridge.takeBinMessage<BinFirmware>(null);
                        if (hdr != null && hdr.hasMessageType(4))
                            break;
                    } // END OF THE SEQUENCE

                    if (!bridge.Open)
                    {
                        return;
                    }

                    if (hdr == null)
                    {
                        return;
                    }

                    // The confirmation reuses the closing header with a new BinFirmware that holds
                    // the counts. The header read after it becomes respHdr: a retried sequence,
                    // the next block or an EXECUTE message.
                    if (hdr.hasMessageType(4))
                    {
                        form = new BinFirmware();
                        form.FailureCount = failures;
                        form.SuccessCount = successes;
                        hdr.Message = form;

                        if (bridge.replyBinRequest(
                            8,
                            hdr))
                        {
                            logger.debug("FIRMWARE CONFIRMATION WITH SUCCESSES {0} " +
                                        "AND FAILUES {1} CORRECTLY SENT", successes, failures);
                        }
                        else
                        {
                            logger.error("ERRORS DURING SENDING FIRMWARE CONFIRMATION " +
                                    "WITH SUCCESSES {0} AND FAILUES {1}", successes, failures);
                        }

                        hdr = bridge.takeBinMessage<BinFirmware>(null);
                        if (hdr == null)
                        {
                            return;
                        }
                        respHdr = hdr;
                    }
                    else
                    {
                        // Any other message type ends the transfer: the header is sent back with
                        // generic type 64 and the connection is closed.
                        hdr.GenericMessageType = 64;
                        respHdr = bridge.putBinRequest<BinFirmware>(hdr, null);
                        bridge.close();
                        return;
                    }
                } // END OF ALL

                if (!bridge.Open)
                {
                    return;
                }

                // EXECUTE is acknowledged, the bridge is closed, and a one-second pause is taken
                // before hdr = null leaves the outer loop.
                if (respHdr.hasModifier(GalviNia.message.id.IModifier.MODIFIER_EXECUTE))
                {
                    logger.info("RECEIVED \"BURN\" MESSAGE, GOOD LUCK! :)");
                    bridge.replyBinRequest(8, respHdr);
                    bridge.close();
                    logger.info("BURNING IN PROGRESS..");
                    logger.info("THREE, TWO, ONE... FIRE!");
                    MonitorUtility.sleeping(1000);
                    hdr = null;
                }
                else
                {
                    form = respHdr.getContent<BinFirmware>();
                    logger.info("RECEIVED ANOTHER FIRMWARE BLOCK OF {0} MESSAGES!", form.SequenceSize);
                    hdr = respHdr;
                }
            }
        }

        public override void takeMessageResponse(B bridge, Logger logger, DeviceContext context)
        {
            throw new NotSupportedException("Not supported yet.");
        }
    }
}
