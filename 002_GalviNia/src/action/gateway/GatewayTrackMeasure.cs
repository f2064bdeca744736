/*
 * Downloads track measures from a field device in answer to a gateway request and returns a list
 * of the ranges it completed. getResponse reads a BinTrackMeasure from the transport message and
 * fills in defaults. getListPageTracks expands it into page-type and measure-type pairs, and
 * SearchHoleTrackMeasure finds the ranges still to fetch for each pair. putMeasureRequest then
 * asks the device for each range: putTrackMeasureRequest sends the request and matches a reply, a
 * streaming loop reads the pages, and onTrackMeasure checks and saves each page. The shared
 * pageErrors latch, read through DeviceReady, stops every loop once any step calls setPageErrors.
 * Call setMemoryStore before getResponse if pages should go into a caller-supplied set instead of
 * files.
 */
using System;
using System.Collections.Generic;
using TorneLor.utility;
using GalviNia.device;
using GalviNia.gateway;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.measure;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.tcp;
using GalviNia.service;
using GalviNia.utility;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.action.gateway
{
    public class GatewayTrackMeasure : GatewayResponse<TcpTransportMessage>
    {
        /// <summary>
        /// Copies of keys whose ranges were fully resolved or deliberately skipped. It is sorted,
        /// so keys that compare equal are kept once. Only pushCompleteKey adds to it, so it keeps
        /// growing for the life of the instance and becomes the response list.
        /// </summary>
        private readonly SortedSet<BinMeasureKey> listCompleteKeys = new SortedSet<BinMeasureKey>();
        private const bool DIVIDE_SAMPLER_MASK = true;
        /// <summary>
        /// Static map shared by every instance, from page type to the PageTrack holding that type's
        /// default measure types; getListPageTracks reads it.
        /// </summary>
        private static readonly HashMap<int?, PageTrack> PAGE_TRACKS = newPageTracks();
        /// <summary>
        /// Number of hole scans in a row without progress after which putMeasureRequest stops and
        /// reports failure.
        /// </summary>
        private const int MAX_REPLIES_PER_TRACK_MEASURE = 5 ;
        /// <summary>
        /// Number of null or unexpected messages allowed while one range streams; a valid page or a
        /// closing message resets the countdown.
        /// </summary>
        private const int MAX_DAMAGED_PER_TRACK_MEASURE = 10;
        /// <summary>
        /// Wait limit passed to takeBinMessage only for the first reply after each send; later
        /// reads pass no limit.
        /// </summary>
        private const int MEASURE_TIMEOUT = 10000;
        internal readonly ICathodicDeviceListener listener;
        /// <summary>
        /// Writes pages to storage when memoryStore is false.
        /// </summary>
        private readonly SaveHoleTrackMeasure SAVER = new SaveHoleTrackMeasure();
        /// <summary>
        /// One-way latch: setPageErrors sets it and nothing here clears it, so once true
        /// DeviceReady stays false for this instance.
        /// </summary>
        private bool pageErrors = false;
        /// <summary>
        /// Device passed to the latest getResponse call, used by DeviceReady when the base Device
        /// property is null.
        /// </summary>
        private Device requestDevice;
        private bool memoryStore;
        /// <summary>
        /// Receives each saved page header when memoryStore is true, so it must be non-null by
        /// then.
        /// </summary>
        private SortedSet<BinHeader> downloadedMeasures;
        private readonly MeasureStatistics STATISTICS = new MeasureStatistics();

        public GatewayTrackMeasure(GatewayInstance<DeviceConnector, GatewayContext> instance, TcpHeader header,
                                   ICathodicDeviceListener listener) : base(instance, header, true)
        {
            this.listener = listener;
            // Gives the statistics object its back-reference and logger before any download
            // starts.
            this.STATISTICS.outerInstance = this;
            this.STATISTICS.logger = Logger;
        }

        protected internal override Type MessageClass => typeof(TcpTransportMessage);

        /// <summary>
        /// True only while no page error has been latched and the device in use (base Device, else
        /// requestDevice) exists and is open. Every send, read and loop rechecks it.
        /// </summary>
        private bool DeviceReady
        {
            get
            {
                Device current = Device ?? requestDevice;
                return pageErrors == false && current != null && current.Open;
            }
        }

        /// <summary>
        /// Chooses where saveTrackMeasure puts pages: the given set when memoryStore is true, files
        /// otherwise.
        /// </summary>
        public void setMemoryStore(bool memoryStore, SortedSet<BinHeader> measures)
        {
            this.memoryStore = memoryStore;
            this.downloadedMeasures = measures;
        }

        /// <summary>
        /// Builds the static page-type table once, with one default PageTrack for each of the four
        /// page types.
        /// </summary>
        private static HashMap<int?, PageTrack> newPageTracks()
        {
            HashMap<int?, PageTrack> map = new HashMap<int?, PageTrack>();
            map[IPageType.PAGE_TYPE_COMMON] = new PageCommon();
            map[IPageType.PAGE_TYPE_REPORT] = new PageReport();
            map[IPageType.PAGE_TYPE_INTENSIVE] = new PageIntensive();
            map[IPageType.PAGE_TYPE_RESAMPLED_INTENSIVE] = new PageResampledIntensive();
            return map;
        }

        /// <summary>
        /// Ignores keys missing either date. It stores a copy because getResponse reuses one key
        /// object and rewrites its PageType and MeasureType for each pair; without the copy,
        /// entries already in the set would change.
        /// </summary>
        private void pushCompleteKey(BinMeasureKey key)
        {
            if (key == null || !key.BeginDateTime.HasValue || !key.EndDateTime.HasValue)
            {
                return;
            }
            BinMeasureKey cpy = new BinMeasureKey(){
                BeginDateTime = key.BeginDateTime, EndDateTime = key.EndDateTime, MeasureType = key.MeasureType, PageType = key.PageType, SamplerMask = key.SamplerMask};
            listCompleteKeys.Add(cpy);
        }

        /// <summary>
        /// Loads the device's stored files into a searcher for the requested track. intersect then
        /// returns the ranges still to request, and each one is logged before the list is returned,
        /// which may be null or empty.
        /// </summary>
        private IList<BinTrackMeasure> searchHoleTrackMeasures(Logger logger, Device device, BinTrackMeasure input)
        {
            SearchHoleTrackMeasure searcher = new SearchHoleTrackMeasure(logger, device.DeviceID, input);
            searcher.takeFiles(true, true, false);

            IList<BinTrackMeasure> holes = searcher.intersect();

            if (holes != null && holes.Count > 0)
            {
                int i = 0;
                foreach (BinTrackMeasure hole in holes)
                {
                    // Pre-increment numbers the holes from 1.
                    logger.info(string.Format("HOLE #{0} KEY=({1}) ", ++i, hole.Key) + string.Format("PAGE=({0}, {1}) AS REQUEST..", hole.BeginDateTime, hole.EndDateTime), i, hole.Key, hole.BeginDateTime, hole.EndDateTime);
                }
            }

            return holes;
        }

        private bool isCyclicTrack(int? pageType)
        {
            return IPageTypeID.isCyclicTrack(pageType);
        }

        /// <summary>
        /// Checks one page and stores it. It returns null when the header is not operation 104 or
        /// when an error was latched. It returns the saved file name, "NO NAME" in memory-store
        /// mode, or a placeholder text for a missing page with no end date. Callers treat any
        /// non-null result as success.
        /// </summary>
        private string saveTrackMeasure(Logger logger, Device device, BinHeader header)
        {
            if (!header.hasOperationID(104))
            {
                logger.debug($"UNABLE TO STORE \"{header}\" DUE MESSAGE FORMAT ISN'T TRACK MEASURE.", header);
                return null;
            }

            BinTrackMeasure measure = header.getContent<BinTrackMeasure>();
            BinMeasureKey key = measure.Key;
            DateTime today = DateTime.Now;

            // Present pages are checked against their key dates; missing pages are checked against
            // the measure's own dates.
            if (measure.hasPageStatus(IPageStatus.PAGE_PRESENT))
            {
                // A present page without both key dates is demoted to missing with both key dates
                // cleared. It still runs the cyclic check and the save below; it does not enter
                // the missing-page branch.
                if (key.BeginDateTime == null || key.EndDateTime == null)
                {
                    logger.error("TRYING STORING PRESENT PAGE MISMATCHING KEY " + string.Format("({0}, {1})! ARE YOU CRAZY?", key.BeginDateTime, key.EndDateTime), key.BeginDateTime, key.EndDateTime);
                    logger.error("FORCEFULLY CONFIGURED PAGE-STATUS AS MISSING");
                    key.BeginDateTime = null;
                    key.EndDateTime = null;
                    measure.PageStatus = IPageStatus.PAGE_MISSING;
                }

                if (key.EndDateTime != null)
                {
                    // A device clock running ahead is fatal. For example, an end time one hour
                    // after the local DateTime.Now latches pageErrors, and the DeviceReady check
                    // below then refuses the save.
                    if (key.EndDateTime.Value.CompareTo(today) > 0)
                    {
                        logger.error(string.Format("TRYING STORING PRESENT KEY ENDDATETIME ({0}, ", key.BeginDateTime) + string.Format("{0}) MORE THAN NOW()! DEVICE CLOCK CORRUPTED?", key.EndDateTime), key.BeginDateTime, key.EndDateTime);
                        setPageErrors();
                    }
                }

                if (key.BeginDateTime != null)
                {
                    if (key.BeginDateTime.Value.CompareTo(today) > 0)
                    {
                        logger.error("TRYING STORING PRESENT PAGE WITH KEY BEGINDATETIME " + string.Format("({0}, {1}) MORE THAN NOW()! DEVICE CLOCK CORRUPTED?", key.BeginDateTime, key.EndDateTime), key.BeginDateTime, key.EndDateTime);
                        setPageErrors();
                    }
                }
            }
            else
            {
                // A missing page still open at its end is not stored. The non-null text returned
                // still counts as success in onTrackMeasure, so the page is pushed into the search
                // memory.
                if (measure.EndDateTime == null)
                {
                    logger.debug(string.Format("SKIPPING STORING MISSING PAGE ENDDATETIME ({0}, ", key.BeginDateTime) + string.Format("{0}) IS UNDEFINED! IT'S NORMAL...RELAX!", key.EndDateTime), measure.BeginDateTime, measure.EndDateTime);
                    return StringUtility.format(string.Format("TEMPORARY PAGE DATETIME ({0},", key.BeginDateTime) + string.Format(" {0})", key.EndDateTime), measure.BeginDateTime, measure.EndDateTime);
                }

                if (measure.EndDateTime != null)
                {
                    if (measure.EndDateTime.Value.CompareTo(today) > 0)
                    {
                        logger.error(string.Format("TRYING STORING MISSING PAGE ENDDATETIME ({0}, ", key.BeginDateTime) + string.Format("{0}) MORE THAN NOW()! DEVICE CLOCK CORRUPTED?", key.EndDateTime), measure.BeginDateTime, measure.EndDateTime);
                        setPageErrors();
                    }
                }

                if (measure.BeginDateTime != null)
                {
                    if (measure.BeginDateTime.Value.CompareTo(today) > 0)
                    {
                        logger.error(string.Format("TRYING STORING MISSING PAGE BEGINDATETIME ({0},", key.BeginDateTime) + string.Format(" {0}) MORE THAN NOW()! DEVICE CLOCK CORRUPTED?", key.EndDateTime), measure.BeginDateTime, measure.EndDateTime);
                        setPageErrors();
                    }
                }
            }

            // Cyclic page types must carry both key dates.
            if (measure.Key != null && isCyclicTrack(measure.PageType))
            {
                if (measure.Key.BeginDateTime == null || measure.Key.EndDateTime == null)
                {
                    logger.error($"TRYING STORING MISMATCHING CYCLIC-PAGE DUE KEY \"{measure.Key}\" " + "CONTAINS UNLIMITED DATES!", measure.Key);
                    setPageErrors();
                }
            }

            // Catches any setPageErrors call made above as well as a closed device, so a page
            // flagged as bad is never written.
            if (DeviceReady == false)
            {
                logger.error("FORCEFULLY EXITING SAVING TRACK MEASURE DUE PREVIOUS ERRORS.");
                return null;
            }

            String fileName = "NO NAME";
            if (memoryStore)
            {
                downloadedMeasures.Add(header);
            }
            else
            {
                fileName = SAVER.saveTrackMeasure(logger, device.DeviceID.Value, header, measure, key, true);
            }
            return fileName;
        }

        /// <summary>
        /// Returns one PageTrack when the key names a page type found in the table: narrowed to the
        /// key's single measure type if it has one, or the table's default track otherwise. For
        /// example, a key with a page type and MeasureType 3 gives one PageTrack for that page type
        /// with measure types [3].
        /// </summary>
        private IList<PageTrack> getListPageTracks(BinTrackMeasure input)
        {
            IList<PageTrack> list = new List<PageTrack>();

            if (input.Key != null && input.Key.hasPageType())
            {
                BinMeasureKey key = input.Key;
                int pageType = key.PageType.Value;

                PageTrack track = PAGE_TRACKS[pageType];
                if (track != null)
                {
                    if (key.hasMeasureType())
                    {
                        int?[] types = new int?[]{ key.MeasureType };
                        PageTrack type = new PageTrack(pageType, types);
                        list.Add(type);
                    }
                    else
                    {
                        list.Add(track);
                    }
                }
            }

            // With no usable page type, whether absent or not in the table, every type is queued
            // in this fixed order: report, common, intensive, resampled intensive.
            if (list.Count == 0)
            {
                list.Add(PAGE_TRACKS[IPageType.PAGE_TYPE_REPORT]);
                list.Add(PAGE_TRACKS[IPageType.PAGE_TYPE_COMMON]);
                list.Add(PAGE_TRACKS[IPageType.PAGE_TYPE_INTENSIVE]);
                list.Add(PAGE_TRACKS[IPageType.PAGE_TYPE_RESAMPLED_INTENSIVE]);
            }
            return list;
        }

        /// <summary>
        /// Logs every bad field rather than stopping at the first, so one call reports all faults.
        /// Only a null key returns at once, because the later checks read its fields.
        /// </summary>
        private bool checkIntegrity(Logger logger, BinTrackMeasure measure)
        {
            bool result = true;

            BinMeasureKey key = measure.Key;
            if (key == null)
            {
                logger.error("TRACK MEASURE INTEGRITY VIOLATION DUE MEASURE KEY IS UNDEFINED!");
                return false;
            }
            // Null, zero and negative values all count as undefined here and in the checks below.
            if (key.MeasureType == null || key.MeasureType <= 0)
            {
                logger.error("TRACK MEASURE INTEGRITY VIOLATION DUE MEASURE TYPE IS UNDEFINED!");
                result = false;
            }
            if (key.SamplerMask == null || key.SamplerMask <= 0)
            {
                logger.error("TRACK MEASURE INTEGRITY VIOLATION DUE SAMPLER MASK IS UNDEFINED!");
                result = false;
            }
            if (key.PageType == null || key.PageType <= 0)
            {
                logger.error("TRACK MEASURE INTEGRITY VIOLATION DUE PAGE TYPE IS UNDEFINED!");
                result = false;
            }
            if (measure.PageStatus == null || measure.PageStatus <= 0)
            {
                logger.error("TRACK MEASURE INTEGRITY VIOLATION DUE PAGE STATUS IS UNDEFINED!");
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns false and logs the message when CompareUtility reports the two dates as equal.
        /// The two dates passed to the message are dt1 and dt2.
        /// </summary>
        private bool ensureDateDifferent(Logger logger, DateTime? dt1, DateTime? dt2, String error)
        {
            bool result = true;

            if (CompareUtility.compare(0, dt1, dt2) == 0)
            {
                logger.error(error, dt1, dt2);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Only an isTouch failure makes the result false. An isBetween failure is logged at info
        /// level and accepted. Both messages receive the inner range first and the outer range
        /// second.
        /// </summary>
        private bool ensureInside(Logger logger, DateTime? cdt1, DateTime? cdt2, DateTime? dt1, DateTime? dt2, String insideError, String betweenWarning)
        {
            bool result = true;

            if (!CompareUtility.isTouch(cdt1, cdt2, dt1, dt2))
            {
                logger.error(insideError, dt1, dt2, cdt1, cdt2);
                result = false;
            }

            if (!CompareUtility.isBetween(cdt1, cdt2, dt1, dt2))
            {
                logger.info(betweenWarning, dt1, dt2, cdt1, cdt2);
            }

            return result;
        }

        /// <summary>
        /// Validates one reply page against the request in this order: page dates, distinct page
        /// dates, key recording, field integrity, key dates, then save. It ends by pushing the page
        /// into the search memory and updating statistics. Any false result sets hasNext in
        /// putMeasureRequest and stops the hole loop.
        /// </summary>
        private bool onTrackMeasure(Logger logger, Device device, SearchHoleTrackMeasure memory, ISet<BinMeasureKey> listKeys, BinHeader request, BinHeader response, int success)
        {
            BinTrackMeasure rkey = request.getContent<BinTrackMeasure>();
            BinTrackMeasure reply = response.getContent<BinTrackMeasure>();

            DateTime? rcbd = rkey.BeginDateTime;
            DateTime? rced = rkey.EndDateTime;
            DateTime? ccbd = reply.BeginDateTime;
            DateTime? cced = reply.EndDateTime;

            if (!ensureInside(logger, rcbd, rced, ccbd, cced,
                              "ABORT MEASURE DUE RECEIVED MISMATCHED RESPONSE PAGE (%s, %s) ON REQUEST PAGE (%s, %s) DUE RESPONSE PAGE DATES AREN'T INSIDE REQUEST PAGE DATES!",
                              "RECEIVED MISMATCHED RESPONSE PAGE (%s, %s) ON REQUEST PAGE (%s, %s) DUE RESPONSE PAGE DATES AREN'T COMPLETLY BETWEEN REQUEST PAGE DATES"))
            {
                return false;
            }

            if (!ensureDateDifferent(logger, ccbd, cced, $"INTEGRITY VIOLATION OF TRACK MEASURE DUE SAME ({ccbd}, " + $"{cced}) REQUEST PAGE DATES!"))
            {
                return false;
            }

            // Only keys with both dates are recorded. The set is getResponse's listDown, used only
            // for the count in its summary log.
            if (reply.Key != null && reply.Key.BeginDateTime != null)
            {
                if (reply.Key.EndDateTime != null && !listKeys.Contains(reply.Key))
                {
                    logger.info($"NEW MEASURE KEY \"{reply.Key}\" INSERTED ON LIST KEYS!", reply.Key);
                    listKeys.Add(reply.Key);
                }
            }

            logger.info($"DATA #{success} KEY=({reply.Key}) DATETIME=({reply.BeginDateTime}, {reply.EndDateTime})", success, reply.Key, reply.BeginDateTime, reply.EndDateTime);

            if (!checkIntegrity(logger, reply))
            {
                logger.error("SAVE ERRORS DURING CHECKING DATA INTEGRITY, SHIT!");
                return false;
            }

            // rkey.Key is read without a null check. reply.Key is known to be non-null because
            // checkIntegrity passed.
            DateTime? ckcbd = rkey.Key.BeginDateTime;
            DateTime? ckced = rkey.Key.EndDateTime;
            DateTime? ckrbd = reply.Key.BeginDateTime;
            DateTime? ckred = reply.Key.EndDateTime;

            if (!ensureInside(logger, ckcbd, ckced, ckrbd, ckred,
                              "ABORT MEASURE DUE RECEIVED MISMATCHED RESPONSE KEY (%s, %s) ON REQUEST KEY (%s, %s) DUE RESPONSE KEY DATES AREN'T INSIDE REQUEST KEY DATES!",
                              "RECEIVED MISMATCHED RESPONSE KEY (%s, %s) ON REQUEST KEY (%s, %s) DUE RESPONSE KEY DATES AREN'T COMPLETLY BETWEEN REQUEST KEY DATES!"))
            {
                return false;
            }

            if (!ensureDateDifferent(logger, ccbd, cced, $"INTEGRITY VIOLATION OF TRACK MEASURE DUE SAME ({ccbd}, " + $"{cced}) RESPONSE PAGE DATES!"))
            {
                return false;
            }

            // A null from saveTrackMeasure covers both rejected formats and a latched page error.
            if (saveTrackMeasure(logger, device, response) == null)
            {
                logger.error("SAVE ERRORS DURING SAVING PREVIOUS DATA, SHIT!");
                return false;
            }

            // Marks the range as received so the next intersect in putMeasureRequest leaves it
            // out; without this the same range would be requested again.
            memory.pushPage(reply, true, "aaa");
            STATISTICS.tick(reply);
            return true;
        }

        /// <summary>
        /// Makes up to 4 send attempts. After a send it waits up to MEASURE_TIMEOUT for a reply,
        /// then keeps reading until it gets a reply with the same request ID or a streaming
        /// operation-104 message. It returns that message, or null if the device is not ready,
        /// every attempt ends without a reply, or an exception is thrown.
        /// </summary>
        private BinHeader putTrackMeasureRequest(Device device, BinHeader request, Logger logger)
        {
            if (DeviceReady == false)
            {
                return null;
            }

            int retry = 4;
            bool success = false;
            BinHeader reply = null;

            try
            {
                while (DeviceReady && success == false && retry > 0)
                {
                    success = device.putBinMessage(request);
                    if (success)
                    {
                        success = false;
                        reply = device.takeBinMessage<BinMessage>(null, MEASURE_TIMEOUT);
                        while (DeviceReady && success == false && reply != null)
                        {
                            // A reply carrying another request's ID is logged and replaced by the
                            // next message, unless it is a streaming page.
                            if (device.hasSameRequest(request.RequestID, reply.RequestID) == false)
                            {
                                if (reply.hasOperationID(104))
                                {
                                    // A streaming page that arrives before the confirmation is
                                    // accepted as the reply, so putMeasureRequest can process it
                                    // as the first page.
                                    if (reply.ResponseStreaming)
                                    {
                                        logger.error(@"RECEIVED STREAMING MESSAGE BEFORE TRACK MEASURE STREAMING CONFIRMATION... SHOW MUST GO OOOOOOON!");
                                        success = true;
                                    }
                                    else
                                    {
                                        logger.error(@"RECEIVED OLDIES TRACK MEASURE BEFORE TRACK MEASURE STREAMING CONFIRMATION, OLD MESSAGE?!");
                                    }
                                }
                                else
                                {
                                    logger.error(@"ERRORS RECEIVING TRACK MEASURE STREAMING CONFIRMATION DUE MESSAGE FORMAT MISMATCHING PAGE TRACK MEASURE FORMAT!");
                                }
                                if (!success)
                                {
                                    reply = device.takeBinMessage<BinMessage>(null);
                                }
                            }
                            else
                            {
                                success = true;
                            }
                        }
                        // Running out of messages counts as a failed attempt, so the outer loop
                        // sends the request again while retries remain.
                        if (reply == null)
                        {
                            success = false;
                        }
                    }
                    retry--;
                }
            }
            catch (Exception exception)
            {
                logger.exception(exception);
                logger.error(@"ERRORS DURING REQUESTING TRACK MEASURE CONFIRMATION FOR START STREAMING..");
                reply = null;
            }

            return reply;
        }

        /// <summary>
        /// Repeats a cycle until nothing is left to fetch: scan memory for remaining ranges, then
        /// request and stream each one. It returns true only when intersect comes back empty; that
        /// path also records a complete key with the full sampler mask. A failed page, a rejected
        /// request or MAX_REPLIES_PER_TRACK_MEASURE scans without progress all return false.
        /// </summary>
        private bool putMeasureRequest(Logger logger, ISet<BinMeasureKey> listKeys, BinTrackMeasure input, Device device)
        {
            int failures = 0;
            int success = 0;
            bool hasNext = true;

            int retryHoleScan = MAX_REPLIES_PER_TRACK_MEASURE;
            int lastHoleSize = 0;
            BinTrackMeasure lastHole = null;
            STATISTICS.lastProgressRequest = 0;

            // takeFiles is not called on this searcher; onTrackMeasure pushes the pages received
            // during this call into it.
            SearchHoleTrackMeasure memory = new SearchHoleTrackMeasure(logger, device.DeviceID, input);

            while (hasNext && retryHoleScan > 0)
            {
                STATISTICS.lastHoleSeconds = 0;

                IList<BinTrackMeasure> holes = memory.intersect();

                if (holes == null || holes.Count == 0)
                {
                    logger.info(string.Format("RESOLVED TRACK MEASURE DATA ({0}, {1})", input.BeginDateTime, input.EndDateTime), input.BeginDateTime, input.EndDateTime);
                    // Leaving through this break is the only way the method returns true.
                    hasNext = true;

                    BinMeasureKey last = new BinMeasureKey()
                    {
                        BeginDateTime = input.BeginDateTime,
                        EndDateTime = input.EndDateTime,
                        MeasureType = input.MeasureType,
                        PageType = input.PageType,
                        SamplerMask = ISampler.SAMPLER_FULLMASK
                    };
                    pushCompleteKey(last);

                    break;
                }

                foreach (BinTrackMeasure hole in holes)
                {
                    DateTime? bd = hole.BeginDateTime;
                    DateTime? ed = hole.EndDateTime;

                    if (bd != null && ed != null)
                    {
                        // Total seconds still missing, for progress reporting. For example, holes
                        // of one hour and thirty minutes give 3600 + 1800 = 5400.
                        STATISTICS.lastHoleSeconds += (long) new TimeSpan(ed.Value.Ticks - bd.Value.Ticks).TotalSeconds;
                    }
                }

                // Detects a stall. For example: a first scan with 3 holes stores the count 3 and
                // resets the countdown to 5; each later scan still showing 3 holes lowers it by
                // one, and the fifth such scan ends the loop with failure. With a single hole, the
                // countdown drops only if its begin and end match the remembered hole; any change
                // resets it.
                if (lastHoleSize == holes.Count)
                {
                    if (lastHole != null && holes.Count == 1)
                    {
                        BinTrackMeasure hole = holes[0];
                        if (CompareUtility.compare(CompareUtility.compare(0, lastHole.BeginDateTime, hole.BeginDateTime), lastHole.EndDateTime, hole.EndDateTime) == 0)
                        {
                            retryHoleScan--;
                        }
                        else
                        {
                            lastHole = hole;
                            retryHoleScan = MAX_REPLIES_PER_TRACK_MEASURE;
                        }
                    }
                    else
                    {
                        retryHoleScan--;
                        lastHole = null;
                    }

                }
                else
                {
                    lastHoleSize = holes.Count;
                    retryHoleScan = MAX_REPLIES_PER_TRACK_MEASURE;

                    if (lastHoleSize == 1)
                    {
                        lastHole = holes[0];
                    }
                }

                // Statistics restart for each scan, after the hole total above was computed.
                STATISTICS.init();

                foreach (BinTrackMeasure hole in holes)
                {
                    if (!hasNext)
                    {
                        break;
                    }

                    // Signals activity to the gateway instance once for each range requested.
                    Instance.incLifeCounter();

                    logger.info($"REQUESTING TRACK MEASURE KEY=({hole.Key}) " + $"DATETIME=({hole.BeginDateTime}, {hole.EndDateTime})...", hole.Key, hole.BeginDateTime, hole.EndDateTime);

                    BinHeader request = device.getGetBinHeader(hole, 1);
                    BinHeader retrieve = putTrackMeasureRequest(device, request, logger);

                    // A rejected or unanswered request ends this whole method at once with false.
                    if (retrieve == null)
                    {
                        logger.error($"UNABLE TO RECEIVE TRACK MEASURE DATA DUE DEVICE \"{device}\" REJECTED REQUEST..", device);
                        return false;
                    }

                    // A reply that is neither streaming nor a success is handled as a single page
                    // answer. continue skips the streaming loop and moves to the next hole, or
                    // stops if onTrackMeasure failed.
                    if (retrieve.ResponseStreaming == false && retrieve.ResponseSuccess == false)
                    {
                        if (retrieve.hasOperationID(104))
                        {
                            BinTrackMeasure measure = retrieve.getContent<BinTrackMeasure>();
                            logger.info(string.Format("RECEIVING NO-STREAMING TRACK MEASURE WITH DATA ({0},", measure.BeginDateTime) + string.Format("{0}) AND KEY {1}...", measure.EndDateTime, measure.Key), measure.BeginDateTime, measure.EndDateTime, measure.Key);
                        }
                        else
                        {
                            logger.error("RECEIVING NO-STREAMING TRACK MEASURE WITH MISMATCHED DATA!");
                        }
                        hasNext = onTrackMeasure(logger, device, memory, listKeys, request, retrieve, success);
                        continue;
                    }

                    if (retrieve.ResponseSuccess)
                    {
                        logger.info("RECEIVING TRACK MEASURE STREAMING CONFIMATION, STREAMING ON PROGRESS..");
                    }
                    else
                    {
                        logger.error("UNABLE TO RECEIVE STREAMING-CONFIRMATION BEFORE STREAMING DATA!");
                    }

                    // The countdown and first-pass flag are fresh for each hole.
                    int retryDamaged = MAX_DAMAGED_PER_TRACK_MEASURE;
                    bool confirmation = true;

                    // Reads messages until a closing message (type 4) arrives, the device stops
                    // being ready, or a page fails.
                    while (hasNext && DeviceReady && (retrieve == null || !retrieve.hasMessageType(4)))
                    {
                        // On the first pass only, a type-2 message already returned by
                        // putTrackMeasureRequest is processed instead of reading a new one, so
                        // that page is not lost.
                        if (confirmation && retrieve != null && retrieve.hasMessageType(2))
                        {
                            logger.info("DETECTED PAGE TRACK MEASURE BEFORE STREAMING CONFIRMATION, STREAMING ON PROGRESS..");
                        }
                        else
                        {
                            retrieve = device.takeBinMessage<BinTrackMeasure>(null);
                        }
                        confirmation = false;

                        // A null read sends a short blank message to the device and counts against
                        // the damaged limit; at zero it latches page errors and fails.
                        if (retrieve == null)
                        {
                            logger.error(string.Format("RECEIVED DAMAGED PAGE RESPONSE HAVING COUNTDOWN #{0} AND ", retryDamaged) + string.Format("FAILURE #{0}", ++failures), retryDamaged, failures);
                            device.put(true, "   ");
                            retryDamaged--;
                            if (retryDamaged <= 0)
                            {
                                setPageErrors();
                                logger.error($"FORCEFULLY EXITING FROM RECEIVING TRACK MEASURE DUE " + $"EXCEEDED LIMIT OF {MAX_DAMAGED_PER_TRACK_MEASURE} DAMAGED OR " + "CORRUPTED PAGE RESPONSE!", MAX_DAMAGED_PER_TRACK_MEASURE);
                                return false;
                            }
                        }
                        else if (retrieve.RequestID != null && retrieve.RequestID <= 0)
                        {
                            logger.error("RECEIVED MISMATCHED MESSAGE WITH " + string.Format("REQUESTID \"{0}\" AS A RESPONSE MESSAGE!", retrieve.RequestID), retrieve.RequestID);
                        }
                        else if (retrieve.hasMessageType(2) && retrieve.hasOperationID(104))
                        {
                            retryDamaged = MAX_DAMAGED_PER_TRACK_MEASURE;
                            success++;
                            hasNext = onTrackMeasure(logger, device, memory, listKeys, request, retrieve, success);
                        }
                        else if (!retrieve.hasMessageType(4))
                        {
                            logger.error($"RECEIVED MISMATCHING PAGE RESPONSE, EXPECTED CLOSING OR STREAMING! " + string.Format("HAVING COUNTDOWN #{0} AND FAILURE #{1}", retryDamaged, ++failures), retryDamaged, failures);
                            retryDamaged--;
                            if (retryDamaged <= 0)
                            {
                                setPageErrors();
                                logger.error($"FORCEFULLY EXITING FROM RECEIVING TRACK MEASURE DUE EXCEEDED " + $"LIMIT OF {MAX_DAMAGED_PER_TRACK_MEASURE} DAMAGED OR CORRUPTED PAGE RESPONSE!", MAX_DAMAGED_PER_TRACK_MEASURE);
                                if (listener != null)
                                {
                                    listener.onDeviceDownloadTrackExceedDamagedPages();
                                }
                                return false;
                            }
                        }
                        else
                        {
                            retryDamaged = MAX_DAMAGED_PER_TRACK_MEASURE;
                        }
                    }
                    // A closing message is acknowledged with a type-8 reply. Ending without one,
                    // or failing to send the reply, stops further holes.
                    if (retrieve == null || !retrieve.hasMessageType(4))
                    {
                        logger.error($"UNABLE TO RETRIEVE TRACK MEASURE DATA CONFIRMATION FROM DEVICE \"{device}\"", device);
                        hasNext = false;
                    }
                    else
                    {
                        logger.info("RECEIVED STEAMING-CLOSE MESSAGE, REPLY ON PROGRESS..");
                        if (device.replyBinRequest(8, retrieve) == false)
                        {
                            logger.error("UNABLE TO SEND TRACK MEASURE DATA CONFIRMATION MESSAGE DUE DEVICE PROBLEMS?");
                            hasNext = false;
                        }
                    }
                }
            }

            if (!hasNext)
            {
                logger.error("ERRORS DURING RECEIVING TRACK MEASURE DATA DUE " + string.Format("PREVIOUS ERRORS, {0} SUCCESSES, {1} FAILURES", success, failures), success, failures);
            }
            else if (retryHoleScan <= 0)
            {
                logger.error("ERRORS DURING RECEIVING TRACK MEASURE DATA DUE MAX " + string.Format("RETRIES,{0} SUCCESSES, {1} FAILURES", success, failures), success, failures);
                hasNext = false;
            }

            // Empties the search memory on every path that reaches here, before the result is
            // returned.
            memory.clear();

            return hasNext;
        }

        /// <summary>
        /// Public entry point that forwards to getResponse, passing this instance's Logger property
        /// rather than the logger argument.
        /// </summary>
        public TcpMessage getPublicResponse(ServiceBridge io, TcpTransportMessage input, Device device, Logger logger)
        {
            return this.getResponse(io, input, device, Logger);
        }

        /// <summary>
        /// Handles one request end to end. It fills in defaults, expands page and measure types,
        /// downloads the holes of each pair and then builds the reply. Any failure latches page
        /// errors and returns null, as does a device that is no longer ready.
        /// </summary>
        protected internal override TcpMessage getResponse(ServiceBridge io, TcpTransportMessage input, Device device, Logger logger)
        {
            // Stored before anything else so that DeviceReady can use it when the base Device
            // property is null.
            requestDevice = device;

            // Only format 1 carries a BinHeader with a track measure; any other format gets a null
            // reply.
            if (!input.hasFormat(1))
            {
                return null;
            }

            long timeStart = DateTimeHelperClass.CurrentUnixTimeMillis();

            // An absent track or key is replaced by an empty one, so with no page type given every
            // page track is downloaded.
            BinTrackMeasure track = input.getContent<BinHeader>().getContent<BinTrackMeasure>();

            if (track == null)
            {
                track = new BinTrackMeasure();
            }

            if (track.Key == null)
            {
                track.Key = new BinMeasureKey();
            }

            int? samplerMask = track.Key.SamplerMask;
            // Null, 0 and -1 are all taken as "every sampler".
            if (samplerMask == null || samplerMask == 0 || samplerMask == -1)
            {
                track.Key.SamplerMask = ISampler.SAMPLER_FULLMASK;
            }

            logger.info(string.Format("GATEWAY-TRACK-MEASURE REQUEST {0}", track.Key));

            // Statistics bounds are in ticks, taken from the key dates when it has them and from
            // the track dates otherwise. A missing date gives 0.
            if (track.Key.hasDates())
            {
                STATISTICS.requestStartTime = track.Key.BeginDateTime.Value.Ticks;
                STATISTICS.requestStopTime = track.Key.EndDateTime.Value.Ticks;
            }
            else
            {
                long bt = track.BeginDateTime.HasValue ? track.BeginDateTime.Value.Ticks : 0;
                long et = track.EndDateTime.HasValue ? track.EndDateTime.Value.Ticks : 0;
                STATISTICS.requestStartTime = bt;
                STATISTICS.requestStopTime = et;
            }

            ISet<BinMeasureKey> listDown = new OrderSet<BinMeasureKey>();
            IList<PageTrack> listPages = getListPageTracks(track);

            if (listPages == null || listPages.Count == 0)
            {
                logger.info("REQUEST ALREADY RESOLVED");
            }
            else
            {
                // Without a service this stays DateTime.MinValue. skipRequest then never skips,
                // and it only fills a missing begin date with that value.
                DateTime startReportRequestDate = default;

                if (Instance.Service != null)
                {
                    startReportRequestDate = Instance.Service.Context.StartReportRequestDate;
                }

                IEnumerator<PageTrack> ipageTrack = listPages.GetEnumerator();

                bool goNext = true;
                // Walks each page track and each of its measure types, rewriting track.Key in
                // place for every pair; this is why pushCompleteKey stores copies.
                while (DeviceReady & goNext && ipageTrack.MoveNext())
                {
                    PageTrack pageTrack = ipageTrack.Current;

                    int pageType = pageTrack.PageType.Value;
                    IEnumerator<int?> imt = ((IEnumerable<int?>)pageTrack.MeasureTypes).GetEnumerator();

                    while (DeviceReady & goNext && imt.MoveNext())
                    {
                        int? measureType = imt.Current;

                        track.Key.PageType = pageType;
                        track.Key.MeasureType = measureType;

                        bool skipSearch = false;
                        logger.info(string.Format("REQUESTING TRACK MEASURE {0}..", track), track);

                        if (device?.Whois != null)
                        {
                            // With firmware version 453 or higher, a resample page request is not
                            // searched; its key is recorded as complete instead.
                            if (device.Whois.FirmwareVersion >= 453 && track.Key != null && track.PageType == IPageType.PAGE_TYPE_RESAMPLE)
                            {
                                logger.error(string.Format("UNUSEFUL REQUEST RESAMPLE-PAGE DUE FIRMWARE {0} IS TOO NEWBIE!", device.Whois.FirmwareVersion), device.Whois.FirmwareVersion);
                                pushCompleteKey(track.Key);
                                skipSearch = true;
                            }
                        }

                        IList<BinTrackMeasure> measured = null;

                        if (!skipSearch)
                        {
                            measured = searchHoleTrackMeasures(logger, device, track);
                        }

                        if (measured != null && measured.Count > 0)
                        {
                            goNext = true;
                            IEnumerator<BinTrackMeasure> imeasured = measured.GetEnumerator();

                            while (DeviceReady & goNext && imeasured.MoveNext())
                            {
                                BinTrackMeasure measureElement = imeasured.Current;

                                // skipRequest may also move the element's begin date forward
                                // before the download.
                                if (skipRequest(measureElement, startReportRequestDate, logger))
                                {
                                    continue;
                                }
                                try
                                {
                                    // Start and stop notifications bracket each download. If an
                                    // exception is thrown, the stop notification is not sent and
                                    // the remaining pairs are abandoned.
                                    listener?.onDeviceStartDownloadTrack(measureElement);

                                    bool downloadOK = putMeasureRequest(logger, listDown, measureElement, device);

                                    if (!downloadOK)
                                    {
                                        goNext = false;
                                    }

                                    listener?.onDeviceStopDownloadTrack(measureElement, downloadOK);
                                }
                                catch (Exception exception)
                                {
                                    logger.exception(exception);
                                    goNext = false;
                                }

                                if (!goNext)
                                {
                                    logger.error(string.Format("ERRORS DURING SENDING MEASURE KEY REQUEST \"{0}\",", measureElement.Key) + string.Format(" BETWEEN {0} AND {1}..", measureElement.BeginDateTime, measureElement.EndDateTime), measureElement.Key, measureElement.BeginDateTime, measureElement.EndDateTime);
                                }
                            }
                        }
                        else
                        {
                            // Nothing is missing for this pair, so progress is reported as done.
                            logger.info(string.Format("NO REQUEST NEEDED FOR TRACK MEASURE REQUEST {0}..", track), track);
                            listener?.onDeviceDownloadTrackProgress(0, 1, 1);
                        }
                    }
                }

                // One failed range ends the whole request: it latches page errors, reports failure
                // to the listener and returns null.
                if (!goNext)
                {
                    logger.error("ABORT TRACK MEASURE REQUESTS DUE PREVIOUS ERRORS!");
                    setPageErrors();
                    listener?.onDeviceDownloadTrackComplete(0, false);
                    return null;
                }
            }

            if (DeviceReady == false)
            {
                logger.error("ABORT TRACK MEASURE REQUESTS DUE DEVICE ISN'T READY!");
                setPageErrors();
                return null;
            }

            // Turns the start timestamp into elapsed milliseconds.
            timeStart = DateTimeHelperClass.CurrentUnixTimeMillis() - timeStart;

            logger.info(string.Format("MEASURE TRACK TIME {0}", DateUtility.formatMilliseconds(timeStart)) + string.Format(" DOWNLOADING {0} DIFFERENT MEASURE KEYS OF {1} ", listDown.Count, listCompleteKeys.Count) + "MEASURE KEYS.", DateUtility.formatMilliseconds(timeStart), (int?) listDown.Count, (int?) listCompleteKeys.Count);

            List<BinHeader> result = new List<BinHeader>();

            // Builds one type-8 message per complete key, through io when it is given and as a
            // bare BinHeader otherwise. Because listCompleteKeys is an instance field, keys
            // completed by earlier calls on the same instance are included too.
            if (listCompleteKeys.Count != 0)
            {
                IEnumerator<BinMeasureKey> iter = listCompleteKeys.GetEnumerator();

                while (iter.MoveNext())
                {
                    BinMeasureKey key = iter.Current;
                    BinTrackMeasure measure = new BinTrackMeasure(){
                        Key = key, BeginDateTime = key.BeginDateTime, EndDateTime = key.EndDateTime
                    };

                    logger.info($"SUCCESSFULLY DOWNLOADED TRACK {measure}...WOW!", measure);

                    BinHeader msg = null;

                    if (io != null)
                    {
                        msg = io.newBinRequest(8, measure);
                    }
                    else
                    {
                        msg = new BinHeader();
                        msg.MessageType = 8;
                        msg.Message = measure;
                    }

                    result.Add(msg);
                }
            }

            // Reports the number of completed ranges and success, then returns them in a retrieve
            // message.
            listener?.onDeviceDownloadTrackComplete(result.Count, true);
            return new TcpRetrieveMessage(){ListBinMessages = result};
        }

        /// <summary>
        /// Only report pages are affected. With start date S, a range ending before S is skipped
        /// entirely. A range (S minus one day, S plus one day) is trimmed to (S, S plus one day),
        /// and a missing begin date also becomes S.
        /// </summary>
        private bool skipRequest(BinTrackMeasure measure, DateTime startReportRequestDate, Logger logger)
        {
            bool skip = false;
            if (measure.PageType == IPageType.PAGE_TYPE_REPORT)
            {
                if (measure.EndDateTime != null && measure.EndDateTime.Value.CompareTo(startReportRequestDate) < 0)
                {
                    logger.info(string.Format("REPORT REQUEST {0} BEFORE START REPORT ", measure) + string.Format("REQUEST DATE {0}. SKIPPING REQUEST", startReportRequestDate), measure, startReportRequestDate);
                    skip = true;
                }
                else if (measure.BeginDateTime == null || measure.BeginDateTime.Value.CompareTo(startReportRequestDate) < 0)
                {
                    measure.BeginDateTime = startReportRequestDate;
                    logger.info(string.Format("REPORT REQUEST HAS START DATE {0} BEFORE ", measure.BeginDateTime) + string.Format("START REPORT REQUEST DATE {0}. STARTING REQUEST FROM SET DATE", startReportRequestDate), measure.BeginDateTime, startReportRequestDate);
                }
            }
            return skip;
        }

        /// <summary>
        /// Lets callers see whether the last request was stopped by the error latch.
        /// </summary>
        public bool hasPageErrors()
        {
            return pageErrors;
        }

        /// <summary>
        /// Latches the error state for good, which makes DeviceReady false and stops every loop
        /// that checks it.
        /// </summary>
        private void setPageErrors()
        {
            Logger.error("FORCEFULLY EXITING CURRENT TRACK MEASURE REQUEST DUE PREVIOUS ERRORS!");
            pageErrors = true;
        }
    }

}
