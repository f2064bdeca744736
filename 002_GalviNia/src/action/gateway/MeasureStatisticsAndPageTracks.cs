/*
 * Tracks the download progress of measure tracks and defines page types with the measure types
 * each carries. MeasureStatistics is fed one BinTrackMeasure at a time. At most every two seconds
 * it turns the measure time covered and the wall-clock time spent into an estimate of the time
 * left to fill a hole. It logs that estimate and passes it, with the request progress, to the
 * outer GatewayTrackMeasure's listener. init resets the baseline before a series of ticks. Each
 * PageTrack subclass fixes one page type and its measure types through overridden getters.
 */
using System;
using TorneLor.utility;
using GalviNia.service;
using GalviNia.device;
using GalviNia.device.context;
using GalviNia.gateway;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.tcp;
using GalviNia.utility;

namespace GalviNia.action.gateway
{
    internal class MeasureStatistics
    {
        internal GatewayTrackMeasure outerInstance;

        /// <summary>
        /// Environment.TickCount in milliseconds at the last computed estimate.
        /// </summary>
        internal long lastMeasureTick;
        internal long lastMeasureSeconds;
        internal long lastMeasureTime;
        /// <summary>
        /// lastHoleSeconds is the hole size in seconds of measure time. lastHoleSecondsMissings is
        /// what remains of it, and lastHoleTimeMissing is the estimated download time left, in
        /// seconds.
        /// </summary>
        internal long lastHoleSeconds;
        internal long lastHoleSecondsMissings;
        internal long lastHoleTimeMissing;
        internal long lastProgressRequest;
        /// <summary>
        /// The request bounds and lastStatPacketStartTime are DateTime ticks; they are compared
        /// with measure times and turned back into DateTime for logging.
        /// </summary>
        internal long requestStartTime;
        internal long requestStopTime;
        internal long lastStatPacketStartTime;

        /// <summary>
        /// Starts a series: the clock baseline becomes now and the whole hole counts as missing.
        /// </summary>
        internal void init()
        {
            this.lastMeasureTick = Environment.TickCount;
            this.lastHoleSecondsMissings = this.lastHoleSeconds;
            this.lastMeasureSeconds = 0;
            this.lastMeasureTime = 0;
        }

        internal Logger logger;

        internal void tick(BinTrackMeasure measure)
        {
            // Nothing is computed when no hole size is set, or when the measure lacks a key or
            // either key time.
            if (this.lastHoleSeconds <= 0)
                return;

            if (measure == null || measure.Key == null)
                return;

            if (!measure.Key.BeginDateTime.HasValue || !measure.Key.EndDateTime.HasValue)
                return;

            long beginTick = measure.BeginDateTime.Value.Ticks;
            long endTick = measure.EndDateTime.Value.Ticks;
            // The start of the first packet after each estimate is kept, so packets skipped by the
            // two-second throttle are still counted in the next span.
            if(this.lastStatPacketStartTime == 0)
                this.lastStatPacketStartTime = beginTick;

            int currentTick = Environment.TickCount;
            if (currentTick - this.lastMeasureTick < 2000)
                return;

            this.lastMeasureSeconds = (long) new TimeSpan(endTick - this.lastStatPacketStartTime).TotalSeconds;
            this.lastStatPacketStartTime = 0;
            this.lastHoleSecondsMissings -= this.lastMeasureSeconds;
            this.lastMeasureTime = currentTick - this.lastMeasureTick;
            this.lastMeasureTick = currentTick;
            // Example: with 3600 s missing and a 60 s span, the missing time becomes 3540. If 2500
            // ms passed, 3540 / 60 * 2500 = 147500, and dividing by 1000 gives 147 s left.
            this.lastHoleTimeMissing = (long)((double)this.lastHoleSecondsMissings / this.lastMeasureSeconds * this.lastMeasureTime) / 1000;
            if (this.lastHoleTimeMissing > 0)
            {
                this.logger.debug("REMAINING TIME {0} " +
                        "TO COMPLETE THE HOLE (MEASURE {1}s, " +
                        "DOWNLOAD {2}ms)",
                        DateUtility.formatSeconds(this.lastHoleSecondsMissings),
                        this.lastMeasureSeconds,
                        this.lastMeasureTime
                );

                long trackTime = this.requestStopTime - this.requestStartTime;
                long progressMeasure = endTick - this.requestStartTime;
                // Progress never goes backwards: a smaller value is replaced by the largest value
                // seen so far.
                if (progressMeasure < this.lastProgressRequest)
                    progressMeasure = this.lastProgressRequest;
                else
                    this.lastProgressRequest = progressMeasure;

                // A non-positive request span reports zero for both values, and a negative
                // progress is clamped to zero.
                if (trackTime <= 0)
                {
                    trackTime = 0;
                    progressMeasure = 0;
                }
                else if (progressMeasure <= 0)
                {
                    progressMeasure = 0;
                }

                this.logger.debug("PROGRESS DOWNLOAD TIME MEASURE {0} " +
                        "- {1} " +
                        "(PROGRESS {2}, TOTAL {3}) REQUEST" +
                        "{4} - " +
                        "{5}",
                        DateUtility.formatDateTime(measure.BeginDateTime.Value),
                        DateUtility.formatDateTime(measure.EndDateTime.Value),
                        progressMeasure,
                        trackTime,
                        DateUtility.formatDateTime(new DateTime(this.requestStartTime)),
                        DateUtility.formatDateTime(new DateTime(this.requestStopTime))
                );

                // The listener receives the remaining seconds, then progress and total as DateTime
                // tick spans.
                if (this.outerInstance.listener != null)
                    this.outerInstance.listener.onDeviceDownloadTrackProgress(this.lastHoleTimeMissing, progressMeasure, trackTime);
            }
        }
    }

    /// <summary>
    /// Pairs a page type with the measure types it carries; the subclasses fix those values through
    /// properties that override the ones set here.
    /// </summary>
    internal class PageTrack
    {
        internal PageTrack()
        {
            PageType = 0;
            MeasureTypes = null;
        }

        internal PageTrack(int pageType, int?[] measureTypes)
        {
            PageType = pageType;
            MeasureTypes = measureTypes;
        }

        public virtual int? PageType {get; private set;}
        public virtual int?[] MeasureTypes {get; private set;}

        public override string ToString()
        {
            AStringBuilder asb = new AStringBuilder();
            asb.Append("PAGETYPE=")
                    .Append(PageType)
                    .Append(", ");

            // The array items are appended, separated by commas.
            var measTypes = MeasureTypes == null ? "" : string.Join(",", MeasureTypes);
            // Example: PageType 3 with measure types {1, 2} gives "PAGETYPE=3, MEASURETYPES=1,2";
            // null measure types give an empty list.
            asb.Append("MEASURETYPES=")
                    .Append(measTypes);
            return asb.ToString();
        }
    }

    internal class PageResample : PageTrack
    {
        /// <summary>
        /// The only constructor is private, so only code inside PageResample can create one.
        /// </summary>
        private PageResample()
        {
        }

        public override int? PageType
        {
            get
            {
                return IPageType.PAGE_TYPE_RESAMPLE;
            }
        }

        public override int?[] MeasureTypes
        {
            get
            {
                // Resample pages are the only pages here with two measure types: the LONG type of
                // common pages and the IOFF type of intensive pages.
                return new int?[] {IMeasureType.MEASURE_TYPE_LONG, IMeasureType.MEASURE_TYPE_IOFF};
            }
        }

    }

    internal class PageReport : PageTrack
    {
        public override int? PageType
        {
            get
            {
                return IPageType.PAGE_TYPE_REPORT;
            }
        }

        public override int?[] MeasureTypes
        {
            // Each read builds a new array, so a caller that changes it does not affect later
            // reads.
            get
            {
                return new int?[] {IMeasureType.MEASURE_TYPE_REPORT};
            }
        }
    }

    internal class PageIntensive : PageTrack
    {
        public override int? PageType
        {
            get
            {
                return IPageType.PAGE_TYPE_INTENSIVE;
            }
        }

        public override int?[] MeasureTypes
        {
            get
            {
                return new int?[] {IMeasureType.MEASURE_TYPE_IOFF};
            }
        }
    }

    internal class PageResampledIntensive : PageTrack
    {
        public override int? PageType
        {
            get
            {
                return IPageType.PAGE_TYPE_RESAMPLED_INTENSIVE;
            }
        }

        public override int?[] MeasureTypes
        {
            get
            {
                // Same measure type as intensive pages; only the page type differs.
                return new int?[] {IMeasureType.MEASURE_TYPE_IOFF};
            }
        }
    }

    internal class PageCommon : PageTrack
    {
        public override int? PageType
        {
            get
            {
                return IPageType.PAGE_TYPE_COMMON;
            }
        }

        public override int?[] MeasureTypes
        {
            get
            {
                return new int?[] {IMeasureType.MEASURE_TYPE_LONG};
            }
        }
    }
}
