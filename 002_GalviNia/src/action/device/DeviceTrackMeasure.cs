/*
 * Answers a device track-measure request. Both public entry points reply through rejectRequest,
 * which sends the request back with its dates cleared and its page status set to missing.
 * takeResponseEx holds a streaming path. It resolves the requested interval against an in-memory
 * set of report pages, splits it into pages, announces the stream, sends each page with its
 * sequence position and ends with a closing request whose response is checked. Page numbers and
 * record counters come from static counters kept separately for each bridge type B.
 */
using System;
using GalviNia.message.bin;
using GalviNia.logger;
using GalviNia.io;
using GalviNia.device;
using GalviNia.measure;
using System.Collections.Generic;
using GalviNia.device.context;
using GalviNia.message.id;
using GalviNia.message.common;
using GalviNia.utility;
using GalviNia.message.status;
using TorneLor.utility;

namespace GalviNia.action.device
{
    public class DeviceTrackMeasure<B> : DeviceResponse<B, GalviNia.message.bin.BinTrackMeasure, GalviNia.message.bin.BinHeader> where B : GalviNia.io.IDeviceBridge
    {
        private const bool DIVIDE_SAMPLER_MASK = true;
        /// <summary>
        /// Every page number divisible by 9 gets status 2 and is built without page content.
        /// </summary>
        private const int NOT_FOUND_ERROR = 9;
        /// <summary>
        /// In the streaming loop, a page is skipped whenever the PageID read for it is a multiple
        /// of 137.
        /// </summary>
        private const int SKIP_MEASURE_ERROR = 137;
        /// <summary>
        /// Number of rows built for each page, and also the page length in seconds used by
        /// getListMeasures.
        /// </summary>
        private const int RECORD_PER_PAGE = 100;
        /// <summary>
        /// Number of minutes added to the start of a non-report page to get its minimum end time.
        /// </summary>
        private const int MINUTE = 10;
        /// <summary>
        /// There is one counter per closed type DeviceTrackMeasure&lt;B&gt;, because static fields
        /// of a generic class are not shared between type arguments.
        /// </summary>
        private static int PAGEID;
        private static int COUNTERID;
        public DeviceTrackMeasure(DeviceInstance<B> instance, BinHeader header) : base(instance, header)
        {
        }
        #region Properties
        /// <summary>
        /// Each read increments the counter and returns the new value, so the first read gives 1;
        /// the lock is taken on the open generic type, one object for all B.
        /// </summary>
        private static int? CounterID
        {
            get
            {
                lock (typeof(DeviceTrackMeasure<>))
                {
                    return COUNTERID = COUNTERID + 1;
                }
            }
        }
        /// <summary>
        /// As with CounterID, every read uses up an ID; getListMeasures and the streaming loop both
        /// read it, so the numbers in page content and in the skip check interleave.
        /// </summary>
        private static int? PageID
        {
            get
            {
                lock (typeof(DeviceTrackMeasure<>))
                {
                    return PAGEID = PAGEID + 1;
                }
            }
        }
        #endregion
        private bool isBetween(BinTrackMeasure compare, BinTrackMeasure measure)
        {
            return CompareUtility.isBetween(compare.BeginDateTime.Value, compare.EndDateTime.Value, measure.BeginDateTime.Value, compare.EndDateTime.Value);
        }
        #region Bridge requests
        /// <summary>
        /// Answers with no data: the request's own message goes back on the header as received,
        /// with key and measure dates nulled and status PAGE_MISSING.
        /// </summary>
        private void rejectRequest(IDeviceBridge bridge, Logger logger)
        {
            logger.debug("TAKE RESPONSE OF BINTRACKREADING..");
            BinHeader header = getHeader<BinHeader, BinMessage>(typeof(BinHeader));
            BinTrackMeasure binTrackMeasure = header.getContent<BinTrackMeasure>();
            logger.debug(String.Format("REQUESTING TRACK MEASURE {0}", binTrackMeasure), binTrackMeasure);
            BinMeasureKey key = binTrackMeasure.Key;
            key.BeginDateTime = null;
            key.EndDateTime = null;
            binTrackMeasure.PageStatus = IPageStatus.PAGE_MISSING;
            binTrackMeasure.BeginDateTime = null;
            binTrackMeasure.EndDateTime = null;
            bridge.replyBinRequest(16, header);
        }
        /// <summary>
        /// Both entry points end here, so the streaming path in takeResponseEx is not reached from
        /// them.
        /// </summary>
        public override void takeResponse(B bridge, Logger logger)
        {
            rejectRequest(bridge, logger);
        }
        protected internal virtual void takeResponseEx(B bridge, Logger logger)
        {
            logger.debug("TAKE RESPONSE OF BINTRACKREADING..");
            BinHeader binHeader = null;
            BinHeader header = getHeader<BinHeader, BinMessage>(typeof(BinHeader));
            BinTrackMeasure binTrackMeasure = header.getContent<BinTrackMeasure>();
            logger.debug(String.Format("REQUESTING TRACK MEASURE {0}", binTrackMeasure), binTrackMeasure);
            // The requested measure is checked against a device memory that holds one report page;
            // a non-empty intersection is answered at once with a single missing-status reply.
            IList<BinTrackMeasure> binTrackMeasures = getDeviceMemory(binTrackMeasure).intersect();
            if ((binTrackMeasures == null || binTrackMeasures.Count == 0))
            {
                // Otherwise the first memory page that passes isBetween takes the requested dates
                // and becomes the only page to stream.
                foreach(BinTrackMeasure pageBinTrackMeasure in getListBinTrackMeasures(binTrackMeasure))
                {
                    if (isBetween(pageBinTrackMeasure, binTrackMeasure))
                    {
                        pageBinTrackMeasure.BeginDateTime = binTrackMeasure.BeginDateTime;
                        pageBinTrackMeasure.EndDateTime = binTrackMeasure.EndDateTime;
                        binTrackMeasures.Add(pageBinTrackMeasure);
                        break;
                    }
                }
            }
            else
            {
                // Only the first intersecting page is returned, marked PAGE_MISSING, and no stream
                // is opened.
                BinTrackMeasure replyBinTrackMeasure = binTrackMeasures[0];
                replyBinTrackMeasure.PageStatus = IPageStatus.PAGE_MISSING;
                header.Message = replyBinTrackMeasure;
                logger.debug(String.Format("REPLYING NO-STREAMING TRACK MEASURE {0}", replyBinTrackMeasure), replyBinTrackMeasure);
                bool success = bridge.replyBinRequest(16, header);
                logger.error(!success ? "ERRORS DURING NO-STREAMING TRACK MEASURE RESPONSE!" : "SENT NO-STREAMING TRACK MEASURE RESPONSE..");
                return;
            }

            // No page matched, so the request header goes back unchanged and the method ends.
            if ((binTrackMeasures == null || binTrackMeasures.Count == 0))
            {
                logger.debug("ARGGGGGGGGGGGGGGGGGGGGGGGGGGH! WHY THIS?");
                bool success = bridge.replyBinRequest(16, header);
                logger.error(!success ? "ERRORS DURING NO-STREAMING TRACK MEASURE RESPONSE!" : "SENT NO-STREAMING TRACK MEASURE RESPONSE..");
                return;
            }

            List<BinTrackMeasure> listPages = null;
            BinTrackMeasure binTrackFirst = binTrackMeasures[0];
            // A report page always becomes one page spanning one day, from its start to the same
            // time on the next day, and its key gets the same two dates.
            if(binTrackFirst.PageType== IPageType.PAGE_TYPE_REPORT)
            {
                DateTime? begin = binTrackFirst.BeginDateTime;
                DateTime end = DateUtility.addDate(begin.Value, DateUtility.CALENDAR.DAY_OF_YEAR, 1);
                
                binTrackFirst.BeginDateTime = begin;
                binTrackFirst.EndDateTime = end;
                binTrackFirst.Key.BeginDateTime = begin;
                binTrackFirst.Key.EndDateTime = end ;
                listPages = new List<BinTrackMeasure>();
                binTrackFirst.PageStatus = IPageStatus.PAGE_PRESENT;
                listPages.Add(binTrackFirst);
            }
            else
            {
                // Other page types get a window of at least ten minutes, which getListMeasures
                // cuts into 100-second pages; a request from 10:00 to 10:03 is widened to 10:10
                // and gives six pages.
                DateTime end = DateUtility.addDate(binTrackFirst.BeginDateTime.Value, DateUtility.CALENDAR.MINUTE, MINUTE);
                if (end > binTrackFirst.EndDateTime)
                {
                    binTrackFirst.EndDateTime = end;
                }
                listPages = getListMeasures(binTrackFirst);
            }



            if (listPages.Count > 0)
            {
                BinTrackMeasure binPageFirst = listPages[0];
                BinTrackMeasure binPageLast = listPages[listPages.Count - 1];
                logger.debug(String.Format("SENDING PAGE BETWEEN {0}, {1} ", binPageFirst.BeginDateTime, binPageFirst.EndDateTime) + String.Format("AND {0}, {1}..", binPageLast.BeginDateTime, binPageLast.EndDateTime), binPageFirst.BeginDateTime, binPageFirst.EndDateTime, binPageLast.BeginDateTime, binPageLast.EndDateTime);
            }
            
            // sequenceSize counts every planned page, including pages the loop later skips.
            int sequenceSize = listPages.Count;
            int partial = 0;
            bool space = true;
            
            // The stream is announced with a reply that carries the request's ID; if that reply
            // fails, the bridge is closed and no page is sent.
            BinHeader stream = bridge.getGetBinHeader(new BinGenericMessage(), 8);
            stream.RequestID = header.RequestID;
            if (!bridge.replyBinRequest(8, stream))
            {
                logger.error("UNABLE TO SEND MEASURE TRACK DATA DUE UNABLE TOREPLY COMMAND MEASURE TRACK DATA DUE NETWORK PROBLEMS?");
                bridge.close();
                return;
            }
            int j = 0;

            foreach (BinTrackMeasure page in listPages)
            {
                // Sending stops as soon as the bridge reports no space or is closed, and the
                // remaining pages are dropped without a log entry.
                if (!space || !bridge.Open) break;

                // partial advances before the skip check, so a skipped page leaves a gap in
                // SequenceProgressive, for example 1, 2, 4.
                page.SequenceProgressive = partial = partial + 1;
                page.SequenceSize = sequenceSize;
                page.PageStatus = IPageStatus.PAGE_PRESENT;
                // Reading PageID here increments it as well, so together with the IDs used while
                // building pages, the skipped pages fall at irregular positions.
                int? error = PageID % SKIP_MEASURE_ERROR;
                if (error.Equals(0))
                {
                    logger.debug(String.Format("SKIPPING SEND OF PAGEID {0} DUE SIMULATING NETWORK FAILURE..", page.PageNumber), page.PageNumber);
                    continue;
                }
                // j counts only the pages actually handed to the bridge.
                logger.debug(String.Format("REPLYING PAGE #{0} {1}", j + 1, page), ++j, page);
                BinHeader binMessage = bridge.getSetBinHeader(page, 2);
            
                space = bridge.putBinMessage(binMessage);
            }
            // When the socket is closed the summary log below is skipped as well.
            if (!bridge.Open) return;//NO SEND CLOSE MESSAGE IF SOCKET WAS CLOSED OF THE CLIENT
            logger.debug("SENDING STREAMING CLOSING MESSAGE..");
            stream = bridge.getSetBinHeader(new BinGenericMessage(), 4);
            // The closing request waits for a response; a null or unsuccessful one is logged as a
            // failure of the whole sequence, and pages already sent are not sent again.
            binHeader = bridge.putBinRequest<BinMessage>(stream, null);
            if (binHeader == null || !binHeader.ResponseSuccess)
            {
                logger.error(String.Format("ERRORS DURING SENDING OF {0} PAGES..", sequenceSize), sequenceSize);
            }
            else
            {
                logger.info(String.Format("{0} PAGES CORRECTLY SENT!", sequenceSize), sequenceSize);
            }
        }

        #endregion
        #region Utility
        /// <summary>
        /// Whatever the input, this returns one report page for a fixed calendar day.
        /// </summary>
        private List<BinTrackMeasure> getListBinTrackMeasures(BinTrackMeasure input)
        {
            List<BinTrackMeasure> output = new List<BinTrackMeasure>();
            output.Add(getBinTrackMeasure(input, 2010, 4,15));
            return output;
        }
        private SearchHoleTrackMeasure getDeviceMemory(BinTrackMeasure input)
        {
            // Device ID 123 is used when the input has no header.
            int? deviceID = 123;
            if (input.header != null)
            {
                deviceID = input.header.DeviceID;
            }
            SearchHoleTrackMeasure deviceMemory = new SearchHoleTrackMeasure(Logger, deviceID, input);
            // The pushed pages come from getListBinTrackMeasures, so the memory holds the same
            // single-day page that the fallback search scans.
            deviceMemory.pushListPages(getListBinTrackMeasures(input), true);
            return deviceMemory;
        }
        /// <summary>
        /// Builds a one-day report page whose key defaults to a full sampler mask and to report
        /// measure and page types; each of these is replaced by the input key's value when that
        /// value is positive.
        /// </summary>
        private BinTrackMeasure getBinTrackMeasure(BinTrackMeasure input,  int year, int month, int day)
        {
            DateTime date = DateUtility.toDate(year, month, day);
            DateTime dateEnd = DateUtility.addDate(date, DateUtility.CALENDAR.DAY_OF_YEAR, 1);
            BinTrackMeasure binTrackMeasure = new BinTrackMeasure();
            BinMeasureKey key = new BinMeasureKey() { BeginDateTime = date, EndDateTime = dateEnd, SamplerMask = ISampler.SAMPLER_FULLMASK, MeasureType = IMeasureType.MEASURE_TYPE_REPORT, PageType = IPageType.PAGE_TYPE_REPORT };
            if(input.Key!=null)
            {if (input.Key.PageType != null && input.Key.PageType > 0) key.PageType = input.Key.PageType;
                if (input.Key.SamplerMask != null && input.Key.SamplerMask > 0) key.SamplerMask = input.Key.SamplerMask;
                if (input.Key.MeasureType != null && input.Key.MeasureType > 0) key.MeasureType = input.Key.MeasureType;
            }
            binTrackMeasure.Key = key;
            binTrackMeasure.BeginDateTime = date;
            binTrackMeasure.EndDateTime = dateEnd;
            binTrackMeasure.PageStatus = IPageStatus.PAGE_PRESENT;
           
            
            return binTrackMeasure;
        }
        #endregion
        #region Page report Tests
        /// <summary>
        /// Builds page content with the next record counter, measure headers for samplers 7 and 4,
        /// and RECORD_PER_PAGE rows.
        /// </summary>
        private Page getPage(DateTime dateTime, int? pageID)
        {
            Page page = new Page();
            page.Counter = CounterID;
            page.DateTime = dateTime;
            page.HeaderStartingTag = 1;
            page.PageNumber = pageID;
            TrackHeaderReport trackHeaderReport = new TrackHeaderReport();
            
            page.TrackHeader = trackHeaderReport;
            SortedMap<int?, MeasureHeader> listMeasureHeader = new SortedMap<int?, MeasureHeader>();
           
            MeasureHeader soilHumidity = new MeasureHeader() { DeviceDownRange=0, DeviceUpRange=50, FullScale=5, Input=6, Limit=7, Offset=8};
            MeasureHeader waterMeter = new MeasureHeader() { DeviceDownRange = RECORD_PER_PAGE, DeviceUpRange = 200, FullScale = 1, Input = 2, Limit = 3, Offset = 4 };
            listMeasureHeader[ISampler.SAMPLER_7] = soilHumidity;
            listMeasureHeader[ISampler.SAMPLER_4] = waterMeter;
            page.ListMeasureHeaders = listMeasureHeader;
            List<PageMeasure> list = new List<PageMeasure>();
            for (int j = 0; j < RECORD_PER_PAGE; j++)
            {
                PageMeasure pageLine = new PageMeasure();
                pageLine.Status = new StatusReport()
                {
                    SystemRestartCounter = j,
                    BatteryAvg = 1500
                };
                SortedMap<int?, MeasureReport> listMeasureReport = new SortedMap<int?, MeasureReport>();
                pageLine.ListReports = listMeasureReport;
                // Random is reseeded with 1 on every row, so every row gets the same water value;
                // seed 2 fixes the soil value in the same way.
                int water_meter = (int)MathUtility.fix((new Random(1)).NextDouble() * 1000);
                MeasureReport waterMeterReport = new MeasureReport() { Min=water_meter, Mean=water_meter, Max=water_meter };
                listMeasureReport[ISampler.SAMPLER_4] = waterMeterReport;

                int soil_humidity = (int)MathUtility.fix((new Random(2)).NextDouble() * 1000);
                MeasureReport soilHumidityReport = new MeasureReport() { Value = soil_humidity };
                listMeasureReport[ISampler.SAMPLER_7] = soilHumidityReport;
                list.Add(pageLine);
            }
            page.ListMeasures = list;
            return page;
        }
        /// <summary>
        /// Splits the range from begin to end into consecutive pages of RECORD_PER_PAGE seconds,
        /// with the last page cut off at end: 250 seconds gives pages of 100, 100 and 50 seconds,
        /// and a begin at or after end gives an empty list.
        /// </summary>
        private List<BinTrackMeasure> getListMeasures(BinTrackMeasure input)
        {
            List<BinTrackMeasure> list = new List<BinTrackMeasure>();
            DateTime intervalBegin = input.BeginDateTime.Value;
            DateTime intervalEnd = input.EndDateTime.Value;
            long time_begin = intervalBegin.Ticks;
            long time_end = intervalEnd.Ticks;
            long max_time = time_end;
            // Holds 100 seconds in ticks: 1000 × 100 × TicksPerMillisecond (10,000) =
            // 1,000,000,000.
            long millisecondsOnInt = 1000L * RECORD_PER_PAGE * TimeSpan.TicksPerMillisecond;
            if(time_end>(time_begin + millisecondsOnInt))
            {
                time_end = time_begin + millisecondsOnInt;
            }
            while (time_begin < max_time)
            {
                DateTime dateTimeBegin = new DateTime(time_begin);
                DateTime dateTimeEnd = new DateTime(time_end);
                BinTrackMeasure measure = new BinTrackMeasure() { BeginDateTime = dateTimeBegin, EndDateTime = dateTimeEnd  };
                // A page whose number is divisible by NOT_FOUND_ERROR gets status 2 and no Page:
                // number 18 gives 2, while 19 gives 1 with 100 rows.
                int pageNumber = PageID.Value;
                int? pageType = pageNumber % NOT_FOUND_ERROR != 0 ? 1 : 2;
                measure.PageNumber = pageNumber;
                measure.PageStatus = pageType;
                
                if (pageType.Equals(1)){
                    Page page = getPage(dateTimeBegin, pageNumber);
                    measure.Page = page;
                }
                BinMeasureKey key = new BinMeasureKey();
                // The key covers the range from DateUtility.toDate of the page start to one day
                // later, not the page's own 100-second range.
                dateTimeBegin = DateUtility.toDate(dateTimeBegin);
                dateTimeEnd = DateUtility.addDate(dateTimeBegin, DateUtility.CALENDAR.DAY_OF_YEAR, 1);
                key.BeginDateTime = dateTimeBegin;
                key.EndDateTime = dateTimeEnd;
                key.SamplerMask = ISampler.SAMPLER_FULLMASK;
                key.MeasureType = IMeasureType.MEASURE_TYPE_REPORT;
                key.PageType = IPageType.PAGE_TYPE_REPORT;

                if (input.Key != null)
                {
                    if (input.Key.PageType != null && input.Key.PageType > 0) key.PageType = input.Key.PageType;
                    if (input.Key.SamplerMask != null && input.Key.SamplerMask > 0) key.SamplerMask = input.Key.SamplerMask;
                    if (input.Key.MeasureType != null && input.Key.MeasureType > 0) key.MeasureType = input.Key.MeasureType;
                }
                measure.Key = key;
                list.Add(measure);
                // The next page starts where this one ended, so pages neither overlap nor leave
                // gaps.
                time_begin = time_end;
                time_end = time_begin + millisecondsOnInt;
                if(time_end>max_time)
                {
                    time_end = max_time;
                }
            }
            return list;
        }
        #endregion


    /// <summary>
    /// The device context is ignored, so this also ends in the rejecting reply.
    /// </summary>
    public override void takeMessageResponse(B bridge, GalviNia.logger.Logger logger, GalviNia.device.context.DeviceContext context)
        {
            takeResponse(bridge, logger);
        }
    }
}
