/*
 * Sends a firmware image to a device in blocks of pages, resumes an interrupted transfer from a
 * per-device temp file, and then asks the device to burn the image. getResponse splits the image
 * into single-address pages keyed by page number and lets searchSentMessages move pages confirmed
 * in an earlier run from mapUnsent to mapSent. It then repeatedly pulls up to BlockSize pages into
 * mapBlock and hands them to putStreamingReading, which writes each page, requests a confirmation
 * and lets takeReading sort the block into confirmed pages (mapSent) and failed pages (back into
 * mapUnsent). After each round that changes the pending count, newly confirmed pages are appended
 * to the temp file; once nothing is pending, putFirmwareBurn sends the execute request and
 * saveFirmwareTempComplete deletes or archives the temp file. The optional listener hears start,
 * progress and completion, and stop() takes effect only between blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneLor.io;
using TorneLor.util;
using TorneLor.utility;
using GalviNia.device;
using GalviNia.gateway;
using GalviNia.io;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.tcp;
using GalviNia.service;

namespace GalviNia.action.gateway
{
    /// <summary>
    /// One instance holds the progress-timing fields and the stop flag used across a whole
    /// transfer; the three page maps live only inside getResponse and are passed by reference to
    /// the helpers.
    /// </summary>
    public class GatewayFirmware : GatewayResponse<TcpTransportMessage>
    {

        /// <summary>
        /// Bounds the confirmation requests sent per block in putStreamingReading and is the
        /// starting stall allowance of the main loop in getResponse; after any round that changes
        /// the pending count, that allowance is reset to 3 instead.
        /// </summary>
        private const int MAX_REPLIES = 4;

        /// <summary>
        /// Number of addresses per page built by getListBinFirmware; at 1, an image with N
        /// addresses becomes pages 1..N.
        /// </summary>
        private const int ADDRESSES_PER_MESSAGE = 1;

        /// <summary>
        /// Result codes for saveFirmwareTempComplete, also passed to
        /// FileSystem.getDeviceFirmwareStore when the temp file is archived; FIRMWARE_INCOMPLETE
        /// has the same value as the 0 that storeNewFirmwareTemp passes when it archives an
        /// abandoned transfer.
        /// </summary>
        private const int FIRMWARE_INCOMPLETE = 0;

        private const int FIRMWARE_SUCCESS = 1;

        private const int FIRMWARE_FAILURE = 2;

        /// <summary>
        /// Used when the burn request got no response at all, so whether the device is burning is
        /// not known.
        /// </summary>
        private const int FIRMWARE_UNKNOWN = 3;

        private readonly IDeviceListener listener;

        /// <summary>
        /// When true, getResponse sends only one block per call and returns null while pages remain
        /// pending; the constructor also picks a smaller block (10 instead of 50) and a larger
        /// first-read allowance (40 instead of 20) for this mode.
        /// </summary>
        private readonly bool exitEachBlock;


        /// <summary>
        /// Maximum number of pages moved from mapUnsent into one block by populateUnsentBlock; a
        /// value of 0 or less yields an empty block, which putStreamingReading reports as success
        /// without sending anything.
        /// </summary>
        private int blockSize;

        /// <summary>
        /// Completed-page count at the previous start or progress report, used by notifyProgress to
        /// measure how many pages finished since then.
        /// </summary>
        private int lastCompleted;

        /// <summary>
        /// Last remaining-seconds estimate, repeated when no page finished between reports; -1
        /// until a first estimate exists.
        /// </summary>
        private int lastRemaining;

        /// <summary>
        /// Environment.TickCount at the previous start or progress report, in milliseconds.
        /// </summary>
        private long lastTime;

        /// <summary>
        /// Passed to device.fastTake right after each page is written; 500 by default.
        /// </summary>
        private int readingTime;

        /// <summary>
        /// When true and the burn request gets no response, getResponse still returns a
        /// TcpGenericMessage, treating the device as burning.
        /// </summary>
        private bool responseOnBurnNotReceived;

        protected internal override Type MessageClass { 
            get { return typeof(TcpTransportMessage); } 
        }

        /// <summary>
        /// Set by stop(); checked only at the start of each block, so a block already being sent
        /// finishes first, and it is passed to the listener on completion.
        /// </summary>
        private bool stopped;


        /// <summary>
        /// Number of empty reads takeReading tolerates on the first confirmation read of a block;
        /// reads after a repeated confirmation request allow only one.
        /// </summary>
        public int MaxReadingTimeout { get; set; }

        /// <summary>
        /// Minimum time in milliseconds per page, counted from just before the write until after
        /// fastTake; 0 or less disables the pause.
        /// </summary>
        public int PacketThroughputTime { get; set; }

        /// <summary>
        /// When false, the device connection is closed after the burn request whether it succeeded
        /// or not.
        /// </summary>
        public bool LeaveConnectionOpen { get; set; }


        /// <summary>
        /// The base constructor gets true as its third argument; block size and first-read
        /// allowance depend on exitEachBlock, and PacketThroughputTime 0 means no pacing.
        /// </summary>
        public GatewayFirmware(GatewayInstance<GalviNia.io.DeviceConnector, GatewayContext> instance, TcpHeader header, IDeviceListener listener, bool exitEachBlock) : base(instance, header, true)
        {
            this.stopped = false;
            this.responseOnBurnNotReceived = false;
            this.listener = listener;

            this.exitEachBlock = exitEachBlock;
            this.readingTime = 500;
            this.blockSize = (exitEachBlock) ? 10 : 50;
            this.MaxReadingTimeout = (exitEachBlock) ? 40 : 20;
            this.PacketThroughputTime = 0;
            this.LeaveConnectionOpen = false;
        }

        public virtual int BlockSize
        {
            get
            {
                return blockSize;
            }
            set
            {
                this.blockSize = value;
            }
        }


        public virtual int ReadingTime
        {
            get
            {
                return readingTime;
            }
            set
            {
                this.readingTime = value;
            }
        }

        public virtual bool ResponseOnBurnNotReceived
        {
            get
            {
                return responseOnBurnNotReceived;
            }
            set
            {
                this.responseOnBurnNotReceived = value;
            }
        }

        /// <summary>
        /// Only raises a flag; at the next block boundary getResponse stops sending and returns
        /// null.
        /// </summary>
        public virtual void stop()
        {
            this.stopped = true;
        }

        /// <summary>
        /// Forwards to getResponse but hands it the inherited Logger property, not the logger
        /// argument.
        /// </summary>
        public TcpMessage getPublicResponse(ServiceBridge io, TcpTransportMessage input, Device device, GalviNia.logger.Logger logger)
        {
            return getResponse(io, input, device, Logger);
        }

        /// <summary>
        /// Returns null when the message is not format 1, carries no BinFirmware, the device is
        /// already closed, the image has no addresses, pages could not all be confirmed, pages are
        /// still pending in exitEachBlock mode, or the burn failed. A TcpGenericMessage means the
        /// burn request was accepted or, with ResponseOnBurnNotReceived set, that its response was
        /// missing.
        /// </summary>
        protected internal override TcpMessage getResponse(ServiceBridge io, TcpTransportMessage input, Device device, GalviNia.logger.Logger logger)
        {
            if (!input.hasFormat(1))
            {
                return null;
            }

            TcpMessage output = null;

            // The firmware travels as a BinHeader nested inside the transport message.
            BinFirmware binFirmware = input.getContent<BinHeader>().getContent<BinFirmware>();
            if (binFirmware == null)
            {
                return null;
            }

            if (!device.Open)
            {
                logger.error("FIRMWARE SENDING SKIPPED DUE DEVICE \"{0}\" ALREADY DISCONNECTED", device);
                return null;
            }

            if (!binFirmware.hasAddresses())
            {
                logger.error("FIRMWARE SENDING ABORTED DUE RECEIVED MISMATCH FIRMWARE WITHOUT ADDRESSES!");
                return null;
            }

            // mapUnsent holds pages still to send, mapBlock the pages of the block in flight and
            // mapSent pages the device confirmed; all are keyed by page number, and the helpers
            // below move pages between them in place.
            SortedMap<int?, BinFirmware> mapBlock = new SortedMap<int?, BinFirmware>();
            SortedMap<int?, BinFirmware> mapUnsent = new SortedMap<int?, BinFirmware>();
            SortedMap<int?, BinFirmware> mapSent = new SortedMap<int?, BinFirmware>();
            // Pages confirmed in the current block only; saveSentMessages appends just these to
            // the temp file, so earlier pages are not written twice.
            SortedSet<int?> blockSent = new SortedSet<int?>();
            // Also sets PageCount on binFirmware, so totalPages read next is the split page count.
            getListBinFirmware(binFirmware, mapUnsent, logger);
            int? totalPages = binFirmware.PageCount;
            int? firmwareVersion = binFirmware.FirmwareVersion;

            // Moves pages into mapSent only when the temp file belongs to the same image, judged
            // by its MD5 line.
            searchSentMessages(device.DeviceID.Value, binFirmware, mapUnsent, mapSent, logger);

            if (mapUnsent.Count == 0 && mapSent.Count == 0)
            {
                logger.error("FORCEFULLY EXIT DUE BOTH MAP SENT AND UNSENT MESSAGES ARE EMPTY");
                return null;
            }

            // The completed count given here becomes the baseline for the first time estimate in
            // notifyProgress.
            notifyStart(mapSent.Count);

            // Every page was recovered from the temp file; instead of burning straight away, all
            // of them are resent from scratch.
            if (mapUnsent.Count == 0)
            {
                logger.error("MAP UNSENT EMPTY, FILLING WITH {0} ELEMENTS OF MAP SENT! WHY THIS?", mapSent.Count);
                foreach (KeyValuePair<int?, BinFirmware> entryUS in mapSent)
                {
                    mapUnsent.Add(entryUS);
                }
                mapSent.Clear();
            }

            // -1 cannot equal any pending count, so the first round always counts as progress and
            // triggers a save.
            int oldUnsentSize = -1;

            int maxReadings = MAX_REPLIES;

            bool readingOk = true;

            bool sendingOk = true;
            
            // Each pass sends one block; the loop also stops when the connection is gone or the
            // stall allowance runs out.
            while (sendingOk && maxReadings > 0 && mapUnsent.Count > 0 && device.Open)
            {

                // Moves up to BlockSize pending pages into mapBlock and out of mapUnsent.
                populateUnsentBlock(mapUnsent, mapBlock);

                // Emptied each round, otherwise saveSentMessages would append pages confirmed in
                // earlier rounds again.
                blockSent.Clear();

                if (mapUnsent.Count == 0)
                {
                    logger.info("SENDING LAST FIRMWARE BLOCK OF {0} MESSAGES..", mapBlock.Count);
                }
                else
                {
                    logger.info("SENDING FIRMWARE BLOCK OF {0} MESSAGES..", mapBlock.Count);
                }

                if (readingOk)
                {
                    //prevent initial pages count === 0;
                    readingOk = false;
                }
                else
                {
                    // total adds mapBlock because the block was already removed from mapUnsent;
                    // the sum stays the full page count while the block is in flight.
                    notifyProgress(mapSent.Count, mapSent.Count + mapUnsent.Count + mapBlock.Count, logger);
                }

                // Checked before sending, so a stop request never interrupts a block halfway.
                if (stopped)
                {
                    sendingOk = false;
                    logger.info("FORCEFULLY STOP UPDATING FIRMWARE");
                }
                else
                {
                    // richiamo una GET e vedo se mi ritorna una PUT
                    sendingOk = putStreamingReading(device, mapBlock, mapUnsent, mapSent, blockSent, logger);

                    // A changed pending count counts as progress: the stall allowance goes back to
                    // 3 and newly confirmed pages are saved for resuming. Three rounds in a row
                    // that leave the count unchanged, for example blocks whose pages all fail, end
                    // the loop.
                    if (oldUnsentSize != mapUnsent.Count)
                    {
                        maxReadings = 3;

                        oldUnsentSize = mapUnsent.Count;

                        logger.info("REMAINING {0} MESSAGES UNSENT, {1} MESSAGES ALREADY SENT OR RECOVERED..", mapUnsent.Count, mapSent.Count);

                        if (!saveSentMessages(device.DeviceID.Value, mapSent, blockSent, logger))
                        {
                            logger.error("ERRORS DURING SAVING {0} MESSAGES SENT AND RECEIVED FROM DEVICE FOR RESUMING FIRMWARE..", mapSent.Count);
                        }

                    }
                    else
                    {
                        maxReadings--;
                    }


                    // ESCO PER IL SINGOLO BLOCCO PER FARE TIMEOUT 
                    // quando sono cosi tanti!
                    if (exitEachBlock)
                    {

                        // Ends after the first block in this mode; the check below then returns
                        // null while pages remain, after the first round's confirmed pages were
                        // saved to the temp file.
                        break;
                    }
                }
            }
            // Returns without notifying the listener of completion.
            if ((exitEachBlock) && mapUnsent.Count > 0)
            {
                logger.error("FORCEFULLY EXIT DUE NO MAP-UNSENT ISN'T ALREADY EMPTY FOR DEVICE \"{0}\"", device);
                return null;
            }

            if (!sendingOk)
            {
                logger.error("FORCEFULLY EXIT DUE NO FIRMWARE CONFIRMATION RECEIVED FROM DEVICE \"{0}\"", device);
                notifyStop(false);

                return null;
            }

            // Reached when three rounds in a row made no progress; oldUnsentSize is the pending
            // count at the last change.
            if (maxReadings <= 0)
            {
                logger.error("UNABLE TO SEND {0} FIRMWARE MESSAGES DUE MAX REPLIES {1} EXCEEDED!", oldUnsentSize, MAX_REPLIES);
                notifyStop(false);

                return null;
            }

            //task to finish the update

            logger.debug("SENDING FIRMWARE BURN AT DEVICE \"{0}\"..", device);

            BinHeader responseBurnHeader = null;

            // The burn request is repeated once, and only when the device answers with a failure;
            // a missing response ends the loop at once, since the condition requires a header.
            int attemptsBurn = 2;

            do
            {
                attemptsBurn--;
                responseBurnHeader = putFirmwareBurn(device, firmwareVersion, totalPages);
                if (responseBurnHeader == null)
                {
                    logger.error("BURN RESPONSE NOT RECEIVED! REMAINING {0} ATTEMPTS..", attemptsBurn);
                }
                else if (!responseBurnHeader.ResponseSuccess)
                {
                    logger.error("BURN RESPONSE FAILURE! REMAINING {0} ATTEMPTS..", attemptsBurn);
                }
            }
            while (responseBurnHeader != null && !responseBurnHeader.ResponseSuccess && attemptsBurn > 0);


            // No response records FIRMWARE_UNKNOWN, a failure response FIRMWARE_FAILURE; either
            // way saveFirmwareTempComplete moves the temp file to the store instead of deleting
            // it, so when the move works a following run finds no temp file and does not resume.
            if ((responseBurnHeader == null) || !responseBurnHeader.ResponseSuccess)
            {

                output = null;

                if (responseBurnHeader == null)
                {
                    logger.error("ERRORS DURING SENDING FIRMWARE BURN DUE RESPONSE NOT RECEIVED!");

                    if (!saveFirmwareTempComplete(device.DeviceID.Value, binFirmware.FirmwareVersion.Value, logger, FIRMWARE_UNKNOWN))
                    {
                        logger.error("UNABLE TO STORE FIRMWARE TEMP SUCCESS DUE PREVIOUS ERRORS!");
                    }

                    // This is the only case on the failure path that returns a non-null message.
                    if (responseOnBurnNotReceived)
                    {
                        logger.debug("ASSUMING THAT RESPONSE WAS LOST. DEVICE IS BURNING");

                        output = new TcpGenericMessage();
                    }
                }
                else
                {
                    logger.error("ERRORS DURING RECEIVING FIRMWARE BURN RESPONSE DUE DEVICE FLASH CAN BE CORRUPTED!");

                    if (!saveFirmwareTempComplete(device.DeviceID.Value, binFirmware.FirmwareVersion.Value, logger, FIRMWARE_FAILURE))
                    {
                        logger.error("UNABLE TO STORE FIRMWARE TEMP SUCCESS DUE PREVIOUS ERRORS!");
                    }
                }


                // close(false) runs after both kinds of burn failure unless LeaveConnectionOpen is
                // set.
                if (!LeaveConnectionOpen)
                {
                    logger.error("FORCEFULLY CLOSING DEVICE CONNECTION DUE PREVIOUS ERRORS!");
                    device.close(false);
                }
                else
                {
                    logger.error("LEAVING CONNECTION OPEN ALSO WITH ERROR!");
                }

                notifyStop(false);

                return output;
            }

            logger.debug("FIRMWARE BURN CORRECTLY SENT AND RECEIVED FROM DEVICE \"{0}\"", device);
            // FIRMWARE_SUCCESS makes saveFirmwareTempComplete delete the temp file, so a later
            // transfer for this device starts without resume data.
            if (!saveFirmwareTempComplete(device.DeviceID.Value, binFirmware.FirmwareVersion.Value, logger, FIRMWARE_SUCCESS))
            {
                logger.error("UNABLE TO STORE FIRMWARE TEMP SUCCESS DUE PREVIOUS ERRORS!");
            }

            if (!LeaveConnectionOpen)
            {
                logger.info("FORCEFULLY CLOSING DEVICE CONNECTION, BURNING IN PROGRESS..");
                device.close(false);
            }
            else
            {
                logger.info("LEAVING CONNECTION OPEN, BURNING IN PROGRESS..");
            }

            // sendingOk is always true at this point, so listeners receive success.
            notifyStop(sendingOk);

            output = new TcpGenericMessage();
            return output;
        }

        /// <summary>
        /// Clears mapBlock and moves up to blockSize pages, in the iteration order of
        /// mapUnsent.Values, from mapUnsent into it; for example 120 pending pages with blockSize
        /// 50 leave 70 pending. Removal happens in a second pass because mapUnsent is being
        /// enumerated in the first.
        /// </summary>
        private void populateUnsentBlock(SortedMap<int?, BinFirmware> mapUnsent, SortedMap<int?, BinFirmware> mapBlock)
        {
            mapBlock.Clear();
            if (mapUnsent == null || mapUnsent.Count == 0)
            {
                return;
            }

            int blockCounter = this.blockSize;
            foreach (BinFirmware block in mapUnsent.Values)
            {
                if (blockCounter <= 0)
                {
                    break;
                }

                mapBlock[block.PageNumber] = block;

                blockCounter--;
            }

            foreach (BinFirmware entry in mapBlock.Values)
            {
                mapUnsent.Remove(entry.PageNumber);
            }

        }

        /// <summary>
        /// Writes every page of mapBlock, then sends a confirmation request and waits for the
        /// device's summary through takeReading, sending the request again up to MAX_REPLIES times
        /// in all while no matching summary arrives. Returns false if a write fails, the device
        /// closes or no summary comes; true otherwise, even when the summary disagreed and the
        /// whole block went back to mapUnsent.
        /// </summary>
        private bool putStreamingReading(Device device, SortedMap<int?, BinFirmware> mapBlock, SortedMap<int?, BinFirmware> mapUnsent, SortedMap<int?, BinFirmware> mapSent, SortedSet<int?> setBlockSent, GalviNia.logger.Logger logger)
        {
            if (mapBlock == null || mapBlock.Count == 0)
            {
                logger.error("ABORT STREAMING BECAUSE BLOCK SIZE IS EMPTY!");
                return true;
            }

            // Numbers the block 1..n so the device's failure reports, which name a sequence
            // position, can be mapped back to page numbers.
            populateBinFirmware(device, mapBlock, logger);

            bool sending = true;

            BinFirmware entry = null;

            // Stops at the first failed write; remaining pages are not sent and the method returns
            // false below.
            IEnumerator<BinFirmware> ik = mapBlock.Values.GetEnumerator();
            while (ik.MoveNext() && device.Open && sending)
            {
                entry = ik.Current;

                BinHeader header = device.getSetBinHeader(entry, 2);

                logger.debug("SENDING FIRMWARE PAGE {0} OF SEQUENCE {1} OF {2}..", entry.PageNumber, entry.SequenceProgressive, entry.SequenceSize);

                int startingDelivery = Environment.TickCount;
                sending = device.putBinMessage(header);

                logger.debug("FIRMWARE PAGE SENT IN {0} MILLISECONDS", Environment.TickCount - startingDelivery);

                if (sending)
                {
                    // fastTake runs before the throughput wait, so its time counts toward
                    // PacketThroughputTime.
                    device.fastTake(readingTime);

                    // faccio su timeThrougput del pacchetto, un mio conteggio perche non è detto andrò piano..
                    if (PacketThroughputTime > 0)
                    {
                        // Example: with PacketThroughputTime 200 and 120 ms spent on write and
                        // fastTake, the loop sleeps 80 ms; when the page already took 200 ms or
                        // more, no pause is made.
                        int sleepTimeAfterSend = PacketThroughputTime - (Environment.TickCount - startingDelivery);

                        if (sleepTimeAfterSend > 0)
                        {
                            logger.debug("WAITING {0} MILLIS BEFORE" +
                                " SENDING ANOTHER PACKET (THROUGHPUT TIME {1} ms)..", sleepTimeAfterSend, PacketThroughputTime);

                            MonitorUtility.sleeping(sleepTimeAfterSend);
                        }
                    }
                }
            }

            if (!device.Open || !sending)
            {
                return false;
            }

            // Built after populateBinFirmware, so sequence positions 1..n map to the page numbers
            // of this block.
            SortedMap<int?, BinFirmware> mapSequence = getMapSequence(mapBlock);

            // Kept across the repeated confirmation requests below and cleared only after them, so
            // failure reports received during an earlier attempt still count.
            GalviNia.utility.HashMap<int?, BinFirmware> mapFailures = new GalviNia.utility.HashMap<int?, BinFirmware>();

            int maxAck = MAX_REPLIES;

            bool firstTime = true;

            BinHeader ack = null;

            // Each attempt builds a new request header, so takeReading matches replies against
            // that attempt's request id; only the first attempt allows MaxReadingTimeout empty
            // reads.
            do {
                BinFirmware binFirmwareGetRequest = new BinFirmware();

                // Version, page count and sequence size are copied from the last page written.
                binFirmwareGetRequest.FirmwareVersion = entry.FirmwareVersion;

                binFirmwareGetRequest.PageCount = entry.PageCount;

                binFirmwareGetRequest.SequenceSize = entry.SequenceSize;

                BinHeader getHeader = device.getGetBinHeader(binFirmwareGetRequest, 4);

                sending = device.putBinMessage(getHeader);
                if (!sending)
                {
                    return false;
                }

                //fast feedback flow.

                ack = takeReading(device, getHeader, mapBlock, mapUnsent, mapSent, mapSequence, mapFailures, setBlockSent, logger, firstTime);

                maxAck--;

                firstTime = false;
            }
            while (ack == null && maxAck > 0);


            // Both helper maps live only for this block.
            mapSequence.Clear();
            mapFailures.Clear();

            // A non-null header counts as answered, including the disagreement case where
            // takeReading already returned the whole block to mapUnsent.
            sending = ack != null;

            return sending;
        }

        /// <summary>
        /// Re-keys the block by SequenceProgressive; a block of pages 7, 8 and 9 numbered 1..3
        /// yields 1 to page 7, 2 to page 8 and 3 to page 9.
        /// </summary>
        private SortedMap<int?, BinFirmware> getMapSequence(SortedMap<int?, BinFirmware> input)
        {
            SortedMap<int?, BinFirmware> output = new SortedMap<int?, BinFirmware>();
            if (input == null || input.Count == 0)
            {
                return output;
            }

            IEnumerator<BinFirmware> ie = input.Values.GetEnumerator();
            while (ie.MoveNext())
            {
                BinFirmware binFirmware = ie.Current;

                output[binFirmware.SequenceProgressive] = binFirmware;
            }

            return output;
        }

        /// <summary>
        /// Translates a failure report's sequence position into a page number through mapSequence;
        /// returns null when the report has no position or the position is not in the block, and
        /// takeReading skips such reports.
        /// </summary>
        private int? getPageNumber(SortedMap<int?, BinFirmware> mapSequence, BinFirmware firmware)
        {
            GalviNia.logger.Logger logger = Logger;

            int? pageId = null;
            if (firmware != null)
            {
                if (firmware.SequenceProgressive != null)
                {
                    int? sequenceProgressive = firmware.SequenceProgressive;

                    BinFirmware firmwareSequence = mapSequence[sequenceProgressive];
                    if (firmwareSequence == null)
                    {
                        logger.error("RECEIVING SEQUENCE PROGRESSIVE {0} UNKNOW IN SEQUENCE MAP!", sequenceProgressive);
                    }
                    else
                    {
                        pageId = firmwareSequence.PageNumber;
                    }
                    return pageId;
                }
            }

            logger.error("RECEIVING UNKNOW SEQUENCE PROGRESSIVE IN FIRMWARE MESSAGE..");

            return pageId;

        }


        /// <summary>
        /// Reads messages until one carries the same request id as the confirmation request passed
        /// as ack. Other firmware messages with a positive request id are failure reports, each
        /// naming one page, recorded once in mapFailures. The matching summary's SuccessCount and
        /// FailureCount must equal the block size minus the distinct failures and the failure
        /// count; then non-failed pages go to mapSent and setBlockSent and failed ones back to
        /// mapUnsent. Returns null only when no matching message arrives within the countdown.
        /// </summary>
        private BinHeader takeReading(Device device, BinHeader ack, SortedMap<int?, BinFirmware> mapBlock, SortedMap<int?, BinFirmware> mapUnsent, SortedMap<int?, BinFirmware> mapSent, SortedMap<int?, BinFirmware> mapSequence, GalviNia.utility.HashMap<int?, BinFirmware> mapFailures, SortedSet<int?> setBlockSent, GalviNia.logger.Logger logger, bool firsttime)
        {

            BinHeader output = device.takeBinMessage<BinFirmware>(null);

            // A repeated request allows just one empty read: countdown 1 reaches 0 at the first
            // null.
            int countdown = (firsttime) ? MaxReadingTimeout : 1;

            // Every continue below goes to the loop's update step, which takes the next message.
            for (; output == null || (!device.hasSameRequest(ack.RequestID, output.RequestID)); output = device.takeBinMessage<BinFirmware>(null))
            {
                if (output == null)
                {
                    countdown--;
                    if (countdown <= 0)
                    {
                        logger.error("FORCEFULLY STOPPING TAKING MESSAGES DUE MAX COUNTDOWN OF {0}"
                                + " FOR STREAMING REQUEST CONFIRMATION TIMES EXCEEDED! (NOT CLOSING DEVICE CONNECTION)", MaxReadingTimeout);
                        break;
                    }

                    logger.debug("RETRYING #{0} OF RECEIVING STREAMING REQUEST CONFIRMATION DUE TIMEOUT OCCURS..", countdown);
                }
                else if (!output.hasOperationID(105))
                {
                    logger.error("RECEIVING MISMATCHED FIRMWARE RESPONSE \"{0}\" OF"
                        + " CLASS {1}, ONLY BINFIRMWARE MESSAGE ALLOWED!",
                        output, output.MessageClass.Name);
                }
                else if (output.RequestID > 0)
                {
                    BinFirmware binFirmwareAck = output.getContent<BinFirmware>();
                    if (binFirmwareAck == null)
                    {
                        logger.error("RECEIVED MISMATCHED MESSAGE \"{0}\"..", output.Message);
                        continue;
                    }

                    // Reports whose position cannot be mapped to a positive page number are
                    // skipped.
                    int? firmwarePageNumber = getPageNumber(mapSequence, binFirmwareAck);
                    if (firmwarePageNumber == null || firmwarePageNumber <= 0)
                    {
                        logger.error("RECEIVED BINFIRMWARE FAILURE MESSAGE WITH PAGEID CORRUPTED..", output.Message);
                        continue;
                    }

                    BinFirmware binFirmwareSent = mapBlock[firmwarePageNumber];

                    // Inserisco nella mappa quelli su cui ha fallito.
                    mapFailures[firmwarePageNumber] = binFirmwareSent;

                    logger.error("RECEIVED BINFIRMWARE FAILURE MESSAGE WITH PAGEID #{0}", binFirmwareSent.PageNumber);
                }
                else
                {
                    logger.error("RECEIVED OLD STREAMING REQUEST CONFIRMATION WITH REQUESTID \"{0}\"..", output.RequestID);
                }
            }

            if (output == null)
            {
                logger.error("UNABLE TO RECEIVE STREAMING CONFIRMATION"
                        + " DUE DEVICE \"{0}\" NETWORK PROBLEMS?", device);
                return null;
            }

            // Example: a block of 10 pages with failure reports for pages 3 and 7 expects 8
            // successes and 2 failures; any other pair makes the whole block pending again.
            int successesFailures = mapFailures.Count;
            int successesExpected = mapBlock.Count - successesFailures;

            BinFirmware output2 = output.getContent<BinFirmware>();

            //Dovrebbe essere impossibile.
            if (!output2.SuccessCount.HasValue || !output2.FailureCount.HasValue)
            {
                logger.error("FIRMWARE CONFIRMATION VERIFY ERROR DUE NULL VALUES"
                        + " WITH SUCCESSES WAS {0} "
                        + "INSTEAD OF {1} AND FAILURES WAS {2} "
                        + "INSTEAD OF {3}, WHY THIS?",
                        output2.SuccessCount, successesExpected,
                        output2.FailureCount, successesFailures);

                // All pages of the block, including any the device did accept, go back to
                // mapUnsent; the header is still returned, so the caller does not repeat the
                // request.
                foreach (KeyValuePair<int?, BinFirmware> snp in mapBlock)
                {
                    mapUnsent.Add(snp);
                }

                output.MessageType = 64;

                return output;
            }

            // Equals on the nullable counts compares values, so the check is on the numbers
            // themselves.
            if (!output2.SuccessCount.Equals(successesExpected) || !output2.FailureCount.Equals(successesFailures))
            {

                logger.error("FIRMWARE CONFIRMATION VERIFY ERROR DUE SUCCESSES FROM DEVICE WAS {0} "
                        + "INSTEAD OF {1} AND FAILURES WAS {2} "
                        + "INSTEAD OF {3}, WHY THIS?",
                        output2.SuccessCount, successesExpected,
                        output2.FailureCount, successesFailures);

                foreach (KeyValuePair<int?, BinFirmware> snp in mapBlock)
                {
                    mapUnsent.Add(snp);
                }

                output.MessageType = 64;

                return output;
            }

            //Ok, chiudo il flusso
            IEnumerator<BinFirmware> ie = mapBlock.Values.GetEnumerator();
            while (ie.MoveNext())
            {
                output2 = ie.Current;
                int? physicalPage = output2.PageNumber;

                if (!mapFailures.ContainsKey(physicalPage))
                {
                    mapSent[physicalPage] = output2;

                    setBlockSent.Add(physicalPage);
                }
            }

            // mapBlock is reused to hold just the failed pages before they return to mapUnsent.
            mapBlock.Clear();

            //spostare falliti 
            foreach (KeyValuePair<int?, BinFirmware> entry in mapFailures)
            {
                mapBlock.Add(entry);
            }

            foreach (KeyValuePair<int?, BinFirmware> entry in mapBlock)
            {
                mapUnsent.Add(entry);
            }

            if (successesFailures > 0)
            {
                logger.debug("RECEIVED DEVICE CLOSING STREAMING RESPONSE WITH {0} FAILURES, RETRY ON PROGRESS..", successesFailures);
            }

            return output;

        }

        //result == 1 -> 'Success' 2-> 'error'
        private bool saveFirmwareTempComplete(int deviceID, int version, GalviNia.logger.Logger logger, int success)
        {
            // Appends a result line to the device's temp file under its lock, then on
            // FIRMWARE_SUCCESS deletes the file and otherwise moves it to a store path built from
            // device, version, current time and the result code. Returns true only when the delete
            // or move worked and the unlock succeeded; a missing file gives false.
            bool stored = false;

            AFile firmwareFile = FileSystem.getDeviceFirmwareTemp(deviceID);
            FileIO rfile = FileSystem.Instance.get(firmwareFile);

            try
            {
                // The lock is taken with this instance as owner, and the unlock in finally uses
                // the same owner.
                if (!rfile.@lock(this))
                {
                    logger.error("UNABLE TO LOCK FIRMWARE TEMP \"{0}\" FILE!", rfile);
                    return false;
                }

                if (!rfile.exists())
                {
                    logger.error("FIRMWARE FILE \"{0}\" DOES NOT EXIST!", rfile);
                    stored = false;
                }
                else
                {
                    // Any code other than FIRMWARE_SUCCESS and FIRMWARE_FAILURE writes the
                    // unknown-result line.
                    if (success == FIRMWARE_SUCCESS)
                    {
                        rfile.putln("SUCCESSFULLY DOWNLOADED FIRMWARE ON {0}", DateUtility.formatDateTime(DateTime.Now));
                    }
                    else if (success == FIRMWARE_FAILURE)
                    {
                        rfile.putln("ERROR DOWNLOADING FIRMWARE ON {0}", DateUtility.formatDateTime(DateTime.Now));
                    }
                    else
                    {
                        rfile.putln("DOWNLOAD FIRMWARE COMPLETE WHITH UNKNOWN RESULT ON {0}", DateUtility.formatDateTime(DateTime.Now));
                    }

                    if (success == FIRMWARE_SUCCESS)
                    {
                        if (!rfile.delete())
                        {
                            logger.error("UNABLE TO DELETE FIRMWARE COMPLETE FROM \"{0}\" DUE UNKNOW PROBLEMS!", rfile);
                        }
                        else
                        {
                            logger.info("FIRMWARE \"{0}\" CORRECTLY DELETED.", rfile);
                            stored = true;
                        }
                    }
                    else
                    {
                        AFile endFirmwareFile = FileSystem.getDeviceFirmwareStore(deviceID, version, DateTime.Now, success);
                        if (!rfile.move(endFirmwareFile.Path))
                        {
                            logger.error("UNABLE TO RENAME FROM \"{0}\""
                                + " TO \"{1}\" DUE UNKNOW PROBLEMS!", rfile, endFirmwareFile);
                        }
                        else
                        {
                            logger.info("FIRMWARE \"{0}\" CORRECTLY STORED.", endFirmwareFile);
                            stored = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                logger.exception(e);
                logger.error("ERRORS DURING STORING FIRMWARE TEMP FILE AS SUCCESS!");
                stored = false;
            }
            finally
            {
                // Runs even when locking failed, and a failed unlock turns a successful result
                // into false.
                if (!rfile.unlock(this))
                {
                    logger.error("UNABLE TO UNLOCK FIRMWARE TEMP \"{0}\" FILE AS SUCCESS",
                            rfile);
                    stored = false;
                }
            }

            FileIO.disposeAll(rfile);

            return stored;
        }

        /// <summary>
        /// Digest over the text of each address's Content, each followed by a line break;
        /// searchSentMessages compares it with the temp file's second line to tell whether the file
        /// belongs to this image.
        /// </summary>
        private String getFirmwareMD5(BinFirmware firmware)
        {
            AStringBuilder sb = new AStringBuilder();

            IEnumerator<BinFirmwareAddress> ik = firmware.ListAddresses.GetEnumerator();
            while (ik.MoveNext())
            {
                BinFirmwareAddress address = ik.Current;

                sb.Append(address.Content).AppendLine();
            }

            return DigestorMD5.digestMD5(sb.ToString());
        }

        /// <summary>
        /// Decides whether a previous transfer of the same image can be resumed. The temp file
        /// starts with a start line and the image's MD5 line, followed by message lines from
        /// saveSentMessages. If the file is missing or its second line differs from the current
        /// MD5, a new temp file is started and nothing is recovered; otherwise each stored page
        /// number still pending is moved from mapUnsent to mapSent. Nothing happens for an image
        /// without addresses or without a positive version.
        /// </summary>
        private void searchSentMessages(int deviceID, BinFirmware firmware, SortedMap<int?, BinFirmware> mapUnsent, SortedMap<int?, BinFirmware> mapSent, GalviNia.logger.Logger logger)
        {

            if (firmware.ListAddresses == null || firmware.ListAddresses.Count == 0)
            {
                return;
            }

            if (firmware.FirmwareVersion == null || firmware.FirmwareVersion <= 0)
            {
                logger.error("UNABLE TO SEARCH FOR FIRMWARE TEMP FILE"
                    + " DUE FIRMWARE VERSION IS UNKNOW!");
                return;
            }

            String firmwareMD5 = getFirmwareMD5(firmware);

            //Gestisco lo store
            String key = null;
            AFile firmwareFile = FileSystem.getDeviceFirmwareTemp(deviceID);
            FileIO rfile = FileSystem.Instance.get(firmwareFile);

            bool firmwareResume = rfile.exists();
            if (!firmwareResume)
            {
                logger.debug("SKIPPING FIRMWARE RESUMING DUE FIRMWARE \"{0}\" NOT FOUND.", firmwareFile);
                storeNewFirmwareTemp(deviceID, firmware.FirmwareVersion, firmwareMD5, logger);
            }
            else
            {
                logger.debug("RESUMING FROM FIRMWARE \"{0}\"..", firmwareFile);

                // With fewer than two lines, newFirmware stays true and the file is replaced.
                IList<String> hlines = rfile.takeln(2);
                bool newFirmware = true;
                if (hlines != null && hlines.Count == 2)
                {
                    key = hlines[1];

                    newFirmware = !firmwareMD5.Equals(key);
                }

                if (newFirmware)
                {
                    logger.error("FIRMARE TEMP MISMATCH FROM NEW FIRMWARE DUE \"{0}\" != \"{1}\"", firmwareMD5, key);

                    storeNewFirmwareTemp(deviceID, firmware.FirmwareVersion, firmwareMD5, logger);
                    firmwareResume = false;
                }
            }

            if (!firmwareResume)
            {
                return;
            }

            BinFirmwareConverter firmwareConverter = new BinFirmwareConverter();
            // Stored lines are parsed back into BinHeader objects by BinFirmwareConverter.
            IList<BinHeader> sentMessages = rfile.takeln<BinHeader, BinMessage>(-1, firmwareConverter);

            int successCounter = 0;

            if (sentMessages == null || sentMessages.Count == 0)
            {
                successCounter = 0;
            }
            else
            {
                SortedSet<int?> resultsSearch = new SortedSet<int?>();

                IEnumerator<BinHeader> iu = sentMessages.GetEnumerator();
                while (iu.MoveNext())
                {
                    BinHeader sentMessage = iu.Current;

                    // Only firmware messages with a page number are recovered.
                    if (!sentMessage.hasOperationID(105))
                    {
                        continue;
                    }

                    BinFirmware sentContent = sentMessage.getContent<BinFirmware>();

                    int? pageNumber = sentContent.PageNumber;
                    if (pageNumber == null)
                    {
                        continue;
                    }

                    // Removed from mapUnsent before the null check, so a page stored twice in the
                    // file is counted once: the second occurrence finds nothing pending and is
                    // skipped, as are page numbers outside the current image.
                    BinFirmware binFirmwareUnsent = mapUnsent[pageNumber];
                    mapUnsent.Remove(pageNumber);

                    if (binFirmwareUnsent == null)
                    {
                        continue;
                    }

                    // mapSent receives the stored copy of the page, not the freshly split one.
                    mapSent.Add(pageNumber, sentContent);
                    successCounter++;

                    resultsSearch.Add(pageNumber);
                }

                logger.debug("RECOVERED {0} PAGES HAVING ORDER PAGEID \"{1}\"", resultsSearch.Count, resultsSearch);
            }

            FileIO.disposeAll(rfile);

            logger.info("SUCCESSFULLY RECOVERED {0} PAGES, " +
                "ONLY {1} PAGES TO SEND WITH ALREADY SENT {2} PAGES.", successCounter, mapUnsent.Count, mapSent.Count);
        }

        /// <summary>
        /// An existing temp file gets a closing line and is moved to the store with result code 0;
        /// then the start line with version and date and the MD5 key line are written through the
        /// same handle. The key line must stay second, since searchSentMessages reads it as the
        /// second of the first two lines.
        /// </summary>
        private bool storeNewFirmwareTemp(int deviceID, int? version, String key, GalviNia.logger.Logger logger)
        {
            bool stored = false;
            AFile firmwareFile = FileSystem.getDeviceFirmwareTemp(deviceID);
            FileIO rfile = FileSystem.Instance.get(firmwareFile);

            try
            {
                if (!rfile.@lock(this))
                {
                    logger.error("UNABLE TO LOCK FIRMWARE TEMP"
                        + " \"{0}\" FILE, ", rfile);
                    return false;
                }

                if (rfile.exists())
                {
                    rfile.putln("CLOSING FIRMWARE DOWNLOAD WITH INSUCCESS" + " RESULT ON {0}", DateUtility.formatDateTime(DateTime.Now));

                    AFile endFirmwareFile = FileSystem.getDeviceFirmwareStore(deviceID, version.Value, DateTime.Now, 0);
                    if (!rfile.move(endFirmwareFile.Path))
                    {
                        logger.error("UNABLE TO RENAME FROM \"{0}\""
                            + " TO \"{1}\" DUE UNKNOW PROBLEMS!", rfile, endFirmwareFile);
                    }
                }

                rfile.putln("DOWNLOAD FIRMWARE VERSION {0} START ON DATE {1}", version, DateUtility.formatDateTime(DateTime.Now));
                rfile.putln(key);

                stored = true;
            }
            catch (Exception e)
            {
                logger.exception(e);
                logger.error("ERRORS DURING STORING FIRMWARE TEMP FILE!");

                stored = false;
            }
            finally
            {
                if (!rfile.unlock(this))
                {
                    logger.error("UNABLE TO UNLOCK FIRMWARE TEMP \"{0}\" FILE!", rfile);
                    stored = false;
                }
            }

            FileIO.disposeAll(rfile);

            return stored;
        }

        /// <summary>
        /// Appends one line per page in setBlockSent, each a BinHeader with the device id and that
        /// page's BinFirmware from input, to the temp file. An empty set returns true without
        /// touching the file; a failed lock, write or unlock returns false, which the caller only
        /// logs.
        /// </summary>
        private bool saveSentMessages(int deviceID, SortedMap<int?, BinFirmware> input, SortedSet<int?> setBlockSent, GalviNia.logger.Logger logger)
        {
            if (setBlockSent.Count == 0)
            {
                return true;
            }

            bool stored = false;
            AFile firmwareFile = FileSystem.getDeviceFirmwareTemp(deviceID);
            if (firmwareFile == null)
            {
                logger.error("UNABLE TO STORE SENT MESSAGES DUE"
                    + " FILE \"{0}\" DOES NOT EXIST!", firmwareFile);
                return false;
            }

            FileIO rfile = FileSystem.Instance.get(firmwareFile);
            try
            {

                if (!rfile.@lock(this))
                {
                    logger.error("UNABLE TO LOCK FIRMWARE TEMP"
                        + " \"{0}\" FILE FOR STORING SENT MESSAGES!", rfile);
                    return false;
                }

                logger.debug("TRYING STORING {0} DIFFERENT"
                     + " SENT MESSAGES..", setBlockSent.Count);

                IList<BinHeader> messaggesList = new List<BinHeader>();
                IEnumerator<int?> ik = setBlockSent.GetEnumerator();
                while (ik.MoveNext())
                {
                    int? blockPageNumber = ik.Current;

                    // setBlockSent holds pages takeReading has just added to mapSent, so each
                    // lookup finds a page.
                    BinFirmware blockBinFirmware = input[blockPageNumber];
                    BinHeader deviceBinHeader = new BinHeader();
                    deviceBinHeader.DeviceID = deviceID;
                    deviceBinHeader.Message = blockBinFirmware;

                    messaggesList.Add(deviceBinHeader);
                }

                if (messaggesList == null || messaggesList.Count == 0)
                {
                    stored = true;
                }
                else if (rfile.putln<BinHeader, BinMessage>(messaggesList))
                {
                    logger.info("SUCCESSFULLY STORED {0} SENT"
                        + " MESSAGES ON TEMPORARY FIRMWARE FILE.", messaggesList.Count);

                    stored = true;
                }
                else
                {
                    stored = false;
                }

            }
            catch (Exception e)
            {
                logger.exception(e);
                logger.error("ERRORS DURING STORING FIRMWARE TEMP FILE!");

                stored = false;
            }
            finally
            {
                if (!rfile.unlock(this))
                {
                    logger.error("UNABLE TO UNLOCK FIRMWARE TEMPORARY \"{0}\" FILE FOR STORING SENT MESSAGES!", rfile);
                    stored = false;
                }
            }

            FileIO.disposeAll(rfile);

            return stored;
        }

        /// <summary>
        /// Sends the execute request naming the version and total page count and returns the
        /// device's reply header, which getResponse treats as missing when null and checks through
        /// ResponseSuccess otherwise.
        /// </summary>
        private BinHeader putFirmwareBurn(Device device, int? firmwareVersion, int? pageCount)
        {
            GalviNia.logger.Logger logger = Logger;

            BinFirmware binFirmware = new BinFirmware();
            binFirmware.FirmwareVersion = firmwareVersion;
            binFirmware.PageCount = pageCount;

            logger.debug("SENDING FIRMWARE VERSION {0} EXECUTE MESSAGE FOR {1} PAGES..", firmwareVersion, pageCount);

            BinHeader header = device.getBinHeader(binFirmware, IModifier.MODIFIER_EXECUTE, 8);

            return device.putBinRequest<BinFirmware>(header, null);
        }

        /// <summary>
        /// Overwrites SequenceProgressive with 1..n in iteration order and SequenceSize with n on
        /// every page of the block; a page retried in a later block gets new numbers.
        /// </summary>
        private void populateBinFirmware(Device device, SortedMap<int?, BinFirmware> input, GalviNia.logger.Logger logger)
        {

            int expectedSequenceSize = input.Count;

            int sequenceCount = 1;


            IEnumerator<BinFirmware> ie = input.Values.GetEnumerator();
            while (ie.MoveNext())
            {
                BinFirmware firmware = ie.Current;

                firmware.SequenceProgressive = sequenceCount;
                firmware.SequenceSize = expectedSequenceSize;

                sequenceCount++;
            }

            logger.debug("READY TO SEND FIRMWARE SEQUENCE OF {0} MESSAGES..", expectedSequenceSize);
        }

        /// <summary>
        /// Splits the image into pages keyed from 1 and sets PageCount on every page and on the
        /// image itself. An image with at most one address is used as page 1 itself.
        /// </summary>
        private void getListBinFirmware(BinFirmware firmware, SortedMap<int?, BinFirmware> output, GalviNia.logger.Logger logger)
        {

            output.Clear();

            int addressesSize = firmware.AddressesSize.Value;

            int pagePeer = 1;

            if (addressesSize <= ADDRESSES_PER_MESSAGE)
            {
                firmware.PageNumber = 1;
                output.Add(pagePeer, firmware);
            }
            else
            {
                // The first window is [0, ADDRESSES_PER_MESSAGE); each later window starts at the
                // previous end and ends one further, capped at the address count, so with
                // ADDRESSES_PER_MESSAGE at 1 three addresses give pages 1, 2 and 3 with one
                // address each.
                int fromIndex = 0;
                int toIndex = addressesSize;
                if (toIndex > ADDRESSES_PER_MESSAGE)
                {
                    toIndex = ADDRESSES_PER_MESSAGE;
                }

                BinFirmwareAddress[] firmwareAddresses = firmware.ListAddresses.ToArray();
                while (fromIndex < addressesSize)
                {
                    BinFirmwareAddress[] tmp = null;

                    if ((toIndex - fromIndex) > 0)
                    {
                        tmp = new BinFirmwareAddress[toIndex - fromIndex];

                        int j = 0;
                        for (int i = fromIndex; i < toIndex; i++)
                        {
                            tmp[j] = firmwareAddresses[i];
                        }
                    }
                    List<BinFirmwareAddress> addresses = tmp.ToList();

                    // New pages copy only the address slice and version from the image; page
                    // number and page count are set here and below.
                    BinFirmware item = new BinFirmware();
                    item.ListAddresses = addresses;
                    item.FirmwareVersion = firmware.FirmwareVersion;

                    item.PageNumber = pagePeer;

                    output.Add(pagePeer, item);

                    fromIndex = toIndex;
                    toIndex++;
                    if (toIndex > addressesSize)
                    {
                        toIndex = addressesSize;
                    }

                    pagePeer++;
                }

                logger.debug("FIRMWARE OF {0} ADDRESSES "
                        + "DIVIDED INTO {1} PAGES OF {2} ADDRESS!", firmware.AddressesSize, pagePeer - 1, ADDRESSES_PER_MESSAGE);
            }

            int pageCount = output.Count;
            IEnumerator<BinFirmware> ie = output.Values.GetEnumerator();
            while (ie.MoveNext())
            {
                ie.Current.PageCount = pageCount;
            }

            firmware.PageCount = pageCount;
        }

        /// <summary>
        /// Resets the timing baseline and sets the remaining estimate to -1 before telling the
        /// listener.
        /// </summary>
        private void notifyStart(int completed)
        {
            lastCompleted = completed;
            lastTime = Environment.TickCount;
            lastRemaining = -1;
            if (listener != null)
                listener.onDeviceFirmwareUpdateStart();
        }

        /// <summary>
        /// Estimates remaining seconds from the time per page since the previous report. Example:
        /// 50 pages completed in 10000 ms with 100 left gives 10000 / 50 * 100 / 1000 = 20 s; with
        /// no new pages the previous estimate is repeated.
        /// </summary>
        private void notifyProgress(int completed, int total, GalviNia.logger.Logger logger)
        {
            int currentTime = Environment.TickCount;
            int completedDiff = completed - lastCompleted;//what completed from last time

            long timeDifference = currentTime - lastTime;
            int diffCompleted = total - completed;
            int remaining = lastRemaining;

            if (completedDiff > 0)
            {
                // Integer arithmetic, so fractions of a millisecond per page and of a second are
                // dropped.
                remaining = (int)(timeDifference / completedDiff * diffCompleted / 1000);
            }

            lastCompleted = completed;
            lastTime = currentTime;
            lastRemaining = remaining;

            logger.debug("PROGRESS UPDATE {0}/{1} LAST TIME {2} s " +
                "REMAINING {3} s ", completed, total, timeDifference, remaining);

            if (listener != null)
                listener.onDeviceFirmwareUpdateProgress(completed, total, remaining);
        }

        /// <summary>
        /// stopped tells the listener whether the end came after stop() was called.
        /// </summary>
        private void notifyStop(bool success)
        {
            if (listener != null)
                listener.onDeviceFirmwareUpdateComplete(success, stopped);
        }

    }
}
