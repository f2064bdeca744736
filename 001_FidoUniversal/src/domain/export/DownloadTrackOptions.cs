/*
 * Turns a chosen page type and an optional time window into a track-measure request message and a
 * readable label. GetRequestMessage builds the key with device ID 0 and a measure type fixed for
 * each page type. ToString shows the page name, followed by the window only when both ends are
 * known.
 */
using System;
using TorneLor.utility;
using GalviNia.message.bin;
using GalviNia.message.id;

namespace FidoUniversal.domain.export
{
    public class DownloadTrackOptions
    {
        public Int32 PageType { get; set; }

        public DateTime? BeginDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        /// <summary>
        /// Only report, common and intensive page types produce a request; any other value returns
        /// null, so callers must check the result. Report pages leave the key's dates null and
        /// carry the window only on the request, while the other two copy it onto both.
        /// </summary>
        public BinTrackMeasure GetRequestMessage()
        {
            BinTrackMeasure request = null;
            if (PageType == IPageType.PAGE_TYPE_REPORT)
            {
                BinMeasureKey key = new BinMeasureKey();
                key.DeviceID = new Int32?(0);
                // Report uses the report measure type, common the long type and intensive the IOFF
                // type.
                key.MeasureType = new Int32?(IMeasureType.MEASURE_TYPE_REPORT);
                key.PageType = new Int32?(IPageType.PAGE_TYPE_REPORT);
                key.BeginDateTime = null;
                key.EndDateTime = null;
                request = new BinTrackMeasure();
                request.Key = key;
                request.BeginDateTime = BeginDateTime;
                request.EndDateTime = EndDateTime;
            }
            else if (PageType == IPageType.PAGE_TYPE_COMMON)
            {
                BinMeasureKey key = new BinMeasureKey();
                key.DeviceID = new Int32?(0);
                key.MeasureType = new Int32?(IMeasureType.MEASURE_TYPE_LONG);
                key.PageType = new Int32?(IPageType.PAGE_TYPE_COMMON);
                key.BeginDateTime = BeginDateTime;
                key.EndDateTime = EndDateTime;
                request = new BinTrackMeasure();
                request.Key = key;
                request.BeginDateTime = BeginDateTime;
                request.EndDateTime = EndDateTime;
            }
            else if (PageType == IPageType.PAGE_TYPE_INTENSIVE)
            {
                BinMeasureKey key = new BinMeasureKey();
                key.DeviceID = new Int32?(0);
                key.MeasureType = new Int32?(IMeasureType.MEASURE_TYPE_IOFF);
                key.PageType = new Int32?(IPageType.PAGE_TYPE_INTENSIVE);
                key.BeginDateTime = BeginDateTime;
                key.EndDateTime = EndDateTime;
                request = new BinTrackMeasure();
                request.Key = key;
                request.BeginDateTime = BeginDateTime;
                request.EndDateTime = EndDateTime;
            }
            return request;
        }

        public override string ToString()
        {
            AStringBuilder builder = new AStringBuilder();
            builder.Append(IPageTypeID.getPageName(new Int32?(PageType)));
            // The window is shown only when both ends are set, so a begin time with no end yields
            // just the page name.
            if (BeginDateTime != null)
            {
                if (EndDateTime != null)
                {
                    builder.Append(" (").Append(DateUtility.formatDateTime(BeginDateTime.Value)).Append(", ").
                            Append(DateUtility.formatDateTime(EndDateTime.Value)).Append(")");
                }
            }
            return builder.ToString();
        }
        

    }
}
