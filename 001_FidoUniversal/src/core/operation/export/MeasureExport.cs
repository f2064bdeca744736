/*
 * Exports one scheduled measurement event for a device to a fixed-width text file and to
 * per-sampler FidoMeasure records. doExecute fixes the directory and file names once, builds one
 * FidoMeasure per selected sampler in mapMeasures, and opens the text file. It then reads track
 * messages either from the preset TrackMeasures set or, key by key, from the measure keys found by
 * SearchHoleTrackMeasure and loaded by ImportHoleTrackMeasure. Each present page is decoded in
 * doExportPage, which writes text rows and pushes values into the matching FidoMeasure while a
 * running row counter is threaded back through doExportMeasure. finalizeExport then stores the
 * measures, closes the text file and optionally writes CISAC and DAx outputs.
 */
using System;
using System.Collections.Generic;
using TorneLor.io;
using TorneLor.utility;
using FidoUniversal.domain.export;
using FidoUniversal.domain;
using FidoUniversal.utility;
using FidoUniversal.webbabel.builder;
using FidoUniversal.webbabel.domain;
using FidoUniversal.jalroza.domain;
using GalviNia.measure;
using GalviNia.message.bin;
using GalviNia.message.common;
using GalviNia.utility;
using GalviNia.message.id;

namespace FidoUniversal.core.operation.export
{
    /// <summary>
    /// One instance handles one ScheduleEvent; the fields below are filled during doExecute and
    /// read by the helper methods, so the helpers only work after initializeMapMeasures and
    /// initializeExportFiles have run.
    /// </summary>
    public class MeasureExport : ExportOperation
    {
        /// <summary>
        /// The schedule event whose page type, time window, device and point identity drive every
        /// naming, filtering and decoding decision.
        /// </summary>
        private ScheduleEvent input;
        /// <summary>
        /// Maps sampler index to a measure unit code; used for column header suffixes and, when the
        /// event has no sampler mask, as the list of samplers to export.
        /// </summary>
        private IMap<int, int> mapSamplerUnits;
        private MeasureExportOptions options;
        /// <summary>
        /// Text output; stays null until initializeExportFiles, so every writer checks it before
        /// use.
        /// </summary>
        private TxtMonospaceFile txt;
        /// <summary>
        /// Keyed by sampler index (as returned by SamplerUtility.getSamplerByMask), so doExportPage
        /// can route each decoded sample to its measure record.
        /// </summary>
        private IMap<int, FidoMeasure> mapMeasures;
        /// <summary>
        /// When non-empty, these headers are exported directly and the search for stored measure
        /// keys is skipped.
        /// </summary>
        private SortedSet<BinHeader> measures;

        /// <summary>
        /// A null options argument is replaced by a default MeasureExportOptions, so later code
        /// reads options without null checks.
        /// </summary>
        public MeasureExport(CoreContext context, ScheduleEvent input, IMap<int, int> mapSamplerUnits,
                MeasureExportOptions options)
            : base(context)
        {
            this.input = input;
            this.mapSamplerUnits = mapSamplerUnits;
            this.options = options;
            if (this.options == null)
                this.options = new MeasureExportOptions();
        }

        /// <summary>
        /// Preset track messages; setting a non-empty set before execution makes doExecute export
        /// them with the row counter starting at 2.
        /// </summary>
        public SortedSet<BinHeader> TrackMeasures
        {
            set
            {
                measures = value;
            }
            get
            {
                return measures;
            }
        }

        /// <summary>
        /// Returns a new list copied from mapMeasures, or null if doExecute has not built the map
        /// yet.
        /// </summary>
        public List<FidoMeasure> ListResult
        {
            get
            {
                if (mapMeasures == null)
                    return null;
                return new List<FidoMeasure>(mapMeasures.Values);
            }
        }

        /// <summary>
        /// False when the event has no page type; otherwise true only for IPageType.REPORT. Common
        /// and Intensive follow the same pattern for their own constants.
        /// </summary>
        public virtual bool Report
        {
            get
            {
                int? type = input.PageType;
                if (type == null)
                    return false;
                int t = (int)type;
                return type.HasValue && t == IPageType.REPORT;
            }
        }

        public virtual bool Common
        {
            get
            {
                int? type = input.PageType;
                if (type == null)
                    return false;
                int t = (int)type;
                return type.HasValue && t == IPageType.COMMON;
            }
        }

        public virtual bool Intensive
        {
            get
            {
                int? type = input.PageType;
                if (type == null)
                    return false;
                int t = (int)type;
                return type.HasValue && t == IPageType.INTENSIVE;
            }
        }
        /// <summary>
        /// Blank or whitespace-only point names yield an empty string, so Filename then starts
        /// directly with the ID part or the page type word.
        /// </summary>
        private string NoSlashPointName
        {
            get
            {
                if (input.PointName != null && input.PointName.Trim().Length > 0)
                    return TorneLor.utility.StringUtility.replaceSlashWPC(input.PointName);
                return "";
            }
        }
        /// <summary>
        /// Joins page type text, device code, the event start in reverse date-time form and the
        /// current time in short reverse form with underscores; because it reads DateTime.Now,
        /// doExecute reads it once and passes the value on.
        /// </summary>
        private string Dirname
        {
            get
            {
                AStringBuilder buff = new AStringBuilder();

                buff.Append(input.PageTypeText).Append("_").Append(input.DeviceCode).Append("_")
                        .Append(DateUtility.formatReverseDateTime(input.FromDateTime)).Append("_")
                        .Append(DateUtility.formatReverseShortDateTime(DateTime.Now));

                return buff.ToString();
            }
        }

        /// <summary>
        /// Builds the base file name from point identity, page type, tool type, device ID and a
        /// start stamp. For example, point "P1", PointID 7 and cable 2 give the prefix
        /// "P1ID7##2-COMMON" before the remaining parts are joined.
        /// </summary>
        private string Filename
        {
            get
            {
                AStringBuilder buff = new AStringBuilder();

                buff.Append(NoSlashPointName);
                if (input.PointID != null)
                {
                    buff.Append("ID").Append(input.PointID).Append("#");
                }
                // A cable of zero or less adds nothing to the name.
                if (input.Cable != null && input.Cable > 0)
                {
                        buff.Append("#").Append(input.Cable);
                }

                // The device class text has its hyphens removed so the final name keeps hyphens
                // only as part separators.
                string toolType = IDeviceClass.getText(input.DeviceClass).Replace("-", "");

                if (buff.Length > 0)
                    buff.Append("-");

                // "START" survives only in the report branch when the event has no FromDateTime;
                // the common and intensive branches always overwrite it with the start time in
                // their own precision.
                string to = "START";

                if (Report)
                {
                    buff.Append("REPORT");

                    if (input.FromDateTime != null)
                        to = DateUtility.formatReverseShortDateTime(input.FromDateTime);
                    if (input.ToDateTime != null)
                        DateUtility.formatReverseShortDateTime(input.ToDateTime);
                }
                else if (Common)
                {
                    buff.Append("COMMON");
                    to = DateUtility.formatReverseDateTime(input.FromDateTime);
                    DateUtility.formatReverseDateTime(input.ToDateTime);
                }
                else
                {
                    buff.Append("INTENSIVE");
                    to = DateUtility.formatReverseDateTimeMilliseconds(input.FromDateTime);
                    DateUtility.formatReverseDateTimeMilliseconds(input.ToDateTime);

                }

                // Result shape is prefix-tool-deviceID-start, with the start stamp in seconds for
                // common pages and milliseconds for intensive pages.
                return string.Format("{0}-{1}-{2}-{3}", buff.ToString(), toolType, input.DeviceID, to);
            }
        }

        /// <summary>
        /// Runs the whole export and always returns true; progress and failures are reported only
        /// through the logger.
        /// </summary>
        protected internal override bool doExecute()
        {
            bool result = true;
            // Both names are computed once here so the timestamps they embed stay the same for the
            // directory and the file.
            string dirpath = Dirname;
            string filename = Filename;

            // Measures must exist before the text file and before any page is decoded, since
            // doExportPage writes into mapMeasures.
            initializeMapMeasures(dirpath);
            initializeExportFiles(dirpath, filename);

            int? ID = input.DeviceID;

            BinTrackMeasure schema = getTrackMeasure();
            long milliseconds = Environment.TickCount;

            // Preset messages bypass the key search; the row counter starts at 2 here and the
            // returned counter is not reused.
            if (TrackMeasures != null && TrackMeasures.Count > 0)
            {
                Logger.info("READY FOR EXPORTING MEMORY MEASURES {0} ELEMENTS", TrackMeasures.Count);
                doExportMeasure(TrackMeasures, 2);
                Logger.info(result, "EXPORT MEASURE");
            }
            else
            {
                // Report events search for keys within the event's time window; other page types
                // use the general file search.
                SearchHoleTrackMeasure holeMeasure = new SearchHoleTrackMeasure(Logger, ID, schema);
                if (Report)
                    holeMeasure.takeReportFiles(input.FromDateTime, input.ToDateTime, false, false, true);
                else
                    holeMeasure.takeFiles(false, true, true);
                SortedSet<BinMeasureKey> keys = holeMeasure.Keys;
                // With no keys the text file is closed and the method returns before
                // finalizeExport, so no measure is stored and no CISAC or DAx output is written.
                if (keys == null || keys.Count == 0)
                {
                    Logger.error("NO DATA TO EXPORT.");
                    Logger.error("NO DATA TO EXPORT.");
                    Logger.error("NO DATA TO EXPORT.");

                    if (txt != null)
                        txt.close();
                    return true;
                }

                DateTime? from = input.FromDateTime;
                DateTime? to = input.ToDateTime;

                // Despite its name this holds the text row counter: it starts at 3 for reports and
                // 2 otherwise, and each key's export continues from where the previous one
                // stopped.
                int type = Report ? 3 : 2;

                ImportHoleTrackMeasure geoMeasure = new ImportHoleTrackMeasure(Logger);
                foreach (BinMeasureKey key in keys)
                {
                    // Keys without both a begin and an end time are skipped without a log entry.
                    if (key.BeginDateTime != null && key.EndDateTime != null)
                    {
                        if (Report)
                        {
                            // For reports, only keys whose interval overlaps the event window are
                            // loaded; a key ending before from or starting after to is passed
                            // over.
                            if (from != null && from > key.EndDateTime)
                                continue;
                            if (to != null && to < key.BeginDateTime)
                                continue;
                        }

                        // An empty result means the key's data is not complete yet; it is logged
                        // and left for a later run rather than exported partially.
                        SortedSet<BinHeader> track = geoMeasure.getSetTrackMeasures(ID, key, true, true, null);
                        if (track == null || track.Count == 0)
                        {
                            Logger.error("MEASURE KEY \"{0}\" IS INCOMPLETE, PLEASE WAIT NEXT LOOP.", key);
                            continue;
                        }
                        Logger.info("READY FOR EXPORTING MEASURE KEY \"%s\" FOUND OF %d ELEMENTS", key, track.Count);

                        type = doExportMeasure(track, type);
                        Logger.info(result, "EXPORT MEASURE");

                        // Clearing each track after export releases its messages before the next
                        // key is loaded.
                        track.Clear();
                    }
                }

            }

            milliseconds = Environment.TickCount - milliseconds;
            Logger.info(result, "EXPORT MEASURE IN {0} TICKS", milliseconds);

            // Measures are stored and side files written only after all keys have been processed,
            // so each FidoMeasure holds values from every key.
            finalizeExport();
            GC.Collect();
            return result;
        }


        /// <summary>
        /// Creates one FidoMeasure per sampler selected by the event's sampler mask, or by the keys
        /// of mapSamplerUnits when there is no mask, skipping indexes the built device does not
        /// have.
        /// </summary>
        private void initializeMapMeasures(string dirname)
        {
            mapMeasures = new HashMap<int, FidoMeasure>();

            int cable = input.Cable ?? 0;
            
            DeviceItem dvitem = new DeviceItem();
            dvitem.DeviceID = input.DeviceID;
            dvitem.DeviceClass = input.DeviceClass;

            // The device model supplies each sampler's measure unit and authority ranges used
            // below.
            DeviceItem device = new CableBuilder().getDevice(dvitem, cable, true, null, null, null, null, null, null, true, 0);

            device.adcHuman();

            IList<int> indexes = null;
            int? mask = input.SamplerMask;
            if (mask != null)
            {
                mask = input.SamplerMask;
                indexes = SamplerUtility.getListSamplersByMask((int)mask);
            }
            else
            {
                indexes = new List<int>(mapSamplerUnits.Keys);
            }
            
            if (indexes != null && indexes.Count > 0)
            {
                AFile outDir = context.FileSystem.GetExportDirectory(dirname);

                // With a second point name set, samplers above index 2 are attributed to the
                // second point instead of the first.
                bool secondDevice = input.SecondPointName != null && input.SecondPointName.Length > 0;

                foreach (int index in indexes)
                {
                    SamplerItem sampler = device.getSampler(index);

                    if (sampler == null)
                        continue;

                    FidoMeasure m = new FidoMeasure();

                    m.PointName = input.PointName;
                    m.PointID = input.PointID;
                    m.DeviceID = input.DeviceID;
                    m.ScheduleEventID = input.ScheduleEventID;
                    m.Username = input.Username;
                    m.FromDateTime = input.FromDateTime;
                    m.ToDateTime = input.ToDateTime;
                    m.OrderCode = input.OrderCode;

                    if (secondDevice && index > 2)
                    {
                        m.PointName = input.SecondPointName;
                        m.PointID = input.SecondPointID;
                    }

                    int measureUnit = sampler.MeasureUnit;
                    string unit = IMeasureUnit.getText(measureUnit, context.configuration.GetMeasureUnitCoder());
                    // Some milliampere units need the "m" prefix added to their text form.
                    if (IMeasureUnit.isMilliAmpereUnit(measureUnit) && IMeasureUnit.isMilliAmpereUnitNeeded(measureUnit))
                        unit = "m" + unit;
                    // Only DDP DC units receive the event's measure offset; doExportPage adds it
                    // to stored values when present.
                    if (IMeasureUnit.isDdpDcUnit(measureUnit))
                        m.MeasureOffset = input.MeasureOffset;

                    m.MeasureUnit = unit;
                    string ch = input.DeviceCode;
                    m.ToolCode = (ch);

                    // Intensive pages are sampled every 50 ms, matching a timebase of 0.05 s; all
                    // other page types use 1 s and measure type 1 instead of 3.
                    m.Timebase = input.PageType == IPageType.INTENSIVE ? 0.05 : 1;
                    m.MeasureControlID = options.MeasureControlID;
                    m.MeasureNote = "FIDO-MEASURE";
                    m.MeasureTypeID = input.PageType == IPageType.INTENSIVE ? 3 : 1;
                    m.DownloadDirpath = outDir.Path;

                    m.MaxLevel = sampler.AuthorityUpRange;
                    m.MinLevel = sampler.AuthorityDownRange;

                    // The map key is the sampler index, which must match the sampler number
                    // decoded from report masks.
                    mapMeasures[index] = m;
                }
            }
        }

        /// <summary>
        /// Builds the search schema: a key covering the full sampler mask with the event's page
        /// type, time window and measure type.
        /// </summary>
        private BinTrackMeasure getTrackMeasure()
        {
            DateTime? from = input.FromDateTime;
            DateTime? to = input.ToDateTime;
            int? ID = input.DeviceID;

            BinTrackMeasure track = new BinTrackMeasure();

            BinMeasureKey keyMeasure = new BinMeasureKey();
            keyMeasure.SamplerMask = ISampler.SAMPLER_FULLMASK;
            track.Key = keyMeasure;

            keyMeasure.PageType = input.PageType;
            keyMeasure.BeginDateTime = from;
            keyMeasure.EndDateTime = to;
            keyMeasure.MeasureType = input.MeasureType;

            track.Key = keyMeasure;

            if (Report)
                Logger.debug("EXPORTING REPORT OF DEVICE-ID {0}..", ID);
            else if (Common)
                Logger.debug("EXPORTING COMMON ({0}, {1}) OF DEVICE-ID {2}..", from, to, ID);
            else
                Logger.debug("EXPORTING INTENSIVE ({0}, {1}) OF DEVICE-ID {2}..", from, to, ID);

            return track;
        }

        /// <summary>
        /// Builds a column header from a 1-based sampler number: odd numbers are DC and even
        /// numbers AC of the same channel. For example, 3 gives channel 3/2 + 1 = 2, so "CH2-DC",
        /// and 4 gives 2 + 0 = 2, so "CH2-AC", plus "_unit" when the sampler has a mapped unit.
        /// </summary>
        private string getSamplerHeader(int samplerID)
        {
            int channel = samplerID / 2 + samplerID % 2;
            string isAC = "DC";
            if (samplerID % 2 == 0)
                isAC = "AC";
            string format = string.Format("CH{0}-{1}", channel, isAC);

            if (mapSamplerUnits != null && mapSamplerUnits.Count > 0 && mapSamplerUnits.ContainsKey(samplerID))
            {
                int unit = mapSamplerUnits[samplerID];
                format += "_" + IMeasureUnit.getText(unit, context.configuration.GetMeasureUnitCoder());
            }

            return format;
        }

        private void initializeExportFiles(string dirname, string filename)
        {
            // Five samplers mean ten columns (DC and AC per channel); otherwise eight headers are
            // built for samplers 1 to 8.
            bool full = options.FiveSamplers;
            int size = 8;
            if (full)
                size = 10;

            Object[] headers = new Object[size];
            for (int i = 1; i <= size; i++)
                headers[(i - 1)] = getSamplerHeader(i);

            // A second short timestamp is appended to the base name, so the file name carries the
            // time of opening.
            filename = filename + DateUtility.formatReverseShortDateTime(DateTime.Now) + ".txt";

            AFile outFile = context.FileSystem.GetExportFile(dirname, filename);
            txt = TxtMonospaceFile.initializeFile(outFile, full, Report, headers);
        }

        /// <summary>
        /// Persists the measures, closes the text file, then runs the optional CISAC and DAx
        /// exports, which are skipped for reports and when no measure exists.
        /// </summary>
        private void finalizeExport()
        {
            bool loadMeasures = mapMeasures != null && mapMeasures.Count > 0;

            if (loadMeasures)
            {
                foreach (FidoMeasure m in mapMeasures.Values)
                {
                    // The short-type conversion, when enabled, happens before insertion so the
                    // stored item already carries it.
                    if (options.UseShortMeasures)
                        m.ChangeLongToShortMeasureType();
                    DomainDS.insertItem(m);
                }
            }

            if (txt != null)
            {
                Logger.debug("CLOSING TXT FILE");
                txt.close();
                Logger.debug("SUCCESSFULLY CLOSED TXT FILE.");
            }

            if (options.ExportCisac && !Report && loadMeasures)
            {
                TxtCisacExport exp = new TxtCisacExport(input, mapMeasures, Logger);

                bool result = exp.export();
                Logger.info(result, "EXPORT CISAC FILE");
            }


            // DAx export runs after insertion; each measure is updated afterwards so the DAx file
            // path set by exportDAx is written back.
            if (options.ExportDAx && !Report && loadMeasures)
            {
                foreach (FidoMeasure measure in mapMeasures.Values)
                {
                    exportDAx(measure);
                    DomainDS.updateItem(measure);
                }
            }
        }

        /// <summary>
        /// Converts one measure to a recalculation item, enriches it with installation data when
        /// the point is known, stores it and records the resulting file path on the measure; a null
        /// conversion leaves the measure untouched.
        /// </summary>
        private void exportDAx(FidoMeasure measure)
        {
            var wdm = FidoDomainConverter.toRecalcDualChMeasureItem(measure);
            if (wdm == null)
                return;

            if (measure.PointID != null)
            {
                Installation installation = DomainDS.getInstallationByPoint(measure.PointID);
                if (installation != null)
                {
                    wdm.ZoneName = installation.ZoneName;
                    wdm.ZoneID = installation.ZoneID;
                    wdm.managerName = installation.ManagerName;
                    wdm.managerID = installation.ManagerID;
                    wdm.PlantName = installation.PlantName;
                    wdm.PlantID = installation.PlantID;
                    wdm.SystemName = installation.SystemName;
                    wdm.SystemID = installation.SystemID;
                }
            }

            // Without a point ID the device ID is used as the storage identifier for both the item
            // and its file path.
            int? pipelineID = measure.PointID == null ? measure.DeviceID : measure.PointID;
            wdm.PointID = pipelineID;
            wdm.store(context.FileSystem);
            String filepath = context.FileSystem.getFilePath(pipelineID, measure.MeasureID, 1);
            measure.DaxFilepath = filepath;
        }

        /// <summary>
        /// Walks the headers in set order, decodes each present page into text rows and measure
        /// values, and returns the updated row counter; the row argument is the counter to continue
        /// from.
        /// </summary>
        private int doExportMeasure(SortedSet<BinHeader> listHeaders, int row)
        {
            long milliseconds = Environment.TickCount;
            bool hasNext = true;

            int size = listHeaders.Count;
            Logger.info("READING {0} MESSAGES..", size);

            int index = 0;
            IEnumerator<BinHeader> it = listHeaders.GetEnumerator();
            while (hasNext && it.MoveNext())
            {
                index++;
                BinHeader msgBH = it.Current;
                // Only messages with operation ID 104 carry track measures; others are logged and
                // skipped, and the loop continues.
                if (!(msgBH.hasOperationID(104)))
                {
                    Logger.error("FORCEFULLY EXIT DUE RECOGNIZED UNKNOW \"{0}\" TRACK MESSAGE", msgBH);
                    continue;
                }
                BinTrackMeasure msgBTM = msgBH.getContent<BinTrackMeasure>();
                BinMeasureKey key = msgBTM.Key;
                // The step is the time between consecutive samples on a page: 1000 ms for common,
                // 50 ms for intensive and one day (86,400,000 ms) for report pages, with 1000 ms
                // for a missing or unknown page type.
                int below = 1000;
                int? type = key.PageType;
                if (type != null)
                {
                    switch ((int)type)
                    {
                        case IPageType.COMMON:
                            below = 1000; // 1 sec.
                            break;
                        case IPageType.INTENSIVE:
                            below = 50;
                            break;
                        case IPageType.REPORT:
                            below = 24 * 3600 * 1000;
                            break;
                    }
                }

                // Missing pages are dropped and pages with any status other than missing or
                // present are logged and dropped too.
                if (msgBTM.hasPageStatus(IPageStatus.PAGE_MISSING))
                {
                    Logger.debug("MISSING PAGE %s FOUND...DISCARDED.", msgBTM);
                    continue;
                }
                else if (msgBTM.hasPageStatus(IPageStatus.PAGE_PRESENT))
                {
                    row = doExportPage(msgBTM, below, row);
                }
                else
                {
                    Logger.error(
                            "UNABLE DECODE TRACK MEASURE MESSAGES DUE RECOGNIZED MISMATCHED PAGE STATUS %s, ONLY MISSING AND PRESENT ARE ACCEPTED!",
                            msgBTM.PageStatus);
                    continue;
                }

                long currentMilliseconds = Environment.TickCount;

                // Roughly every two seconds the projected time for the whole set is logged and the
                // text file is flushed. For example, 1000 headers with 200 handled in 2500 ms give
                // 1000 / 200 * 2500 / 1000 = 12 seconds; index is then reset so the next
                // projection uses only the following interval.
                if (currentMilliseconds - milliseconds > 2000)
                {
                    long seconds = (long)((double)listHeaders.Count / index * (currentMilliseconds - milliseconds)) / 1000;
                    index = 0;
                    Logger.debug("WAIT FOR %s, MISSING %s ROWS TO EXPORT..", DateUtility.formatSeconds(seconds),
                            listHeaders.Count);
                    milliseconds = Environment.TickCount;
                    if (txt != null)
                        txt.flush();
                }
            }

            return row;
        }

        /// <summary>
        /// Decodes one page into rows and returns the row counter advanced by one for each row
        /// written; a page without a date-time returns the counter unchanged.
        /// </summary>
        private int doExportPage(BinTrackMeasure track, int step, int row)
        {
            Page meta = track.Page;
            if (meta.DateTime == null)
            {
                Logger.error("ABORT IMPORT DUE PAGE DATETIME UNRECOGNIZED!");
                return row;
            }

            DateTime ptr = (DateTime)meta.DateTime;
            DateTime next = ptr;

            IDictionary<int?, MeasureHeader> mapHeader = meta.ListMeasureHeaders;
            IList<PageMeasure> listMeasures = meta.ListMeasures;

            IEnumerator<PageMeasure> it = listMeasures.GetEnumerator();
            while (it.MoveNext())
            {
                // Sample k of the page is stamped page time plus k times step; the first sample
                // keeps the page time, e.g. a page at 10:00:00 with a 1000 ms step yields
                // 10:00:00, 10:00:01 and so on.
                ptr = next;
                next = DateUtility.addTime(ptr, DateUtility.CALENDAR.MILLISECOND, step);

                IDictionary<int?, MeasureReport> mapReports = it.Current.ListReports;

                // The time has already advanced, so an empty report map leaves a gap in the
                // timestamps instead of shifting later samples.
                if (mapReports == null || mapReports.Count == 0)
                {
                    Logger.error("MEASURE REPORT MAP IS EMPTY...RECORDING WITH NO ACTIVE SAMPLERS.");
                    continue;
                }

                {
                    // Samples outside the event window are skipped; a null bound leaves that side
                    // open.
                    DateTime? from = input.FromDateTime;
                    DateTime? to = input.ToDateTime;
                    if (from != null && ptr < from)
                        continue;
                    if (to != null && ptr > to)
                        continue;
                }

                if (txt != null)
                {
                    // Column 1 holds the timestamp, with milliseconds only for intensive pages.
                    if (!Intensive)
                        txt.put(1, DateUtility.formatDateTime(ptr));
                    else
                        txt.put(1, DateUtility.formatDateTimeMillisecond(ptr));
                }

                bool ready = false;

                IEnumerator<int?> keys = mapReports.Keys.GetEnumerator();
                while (keys.MoveNext())
                {
                    // Each report key is a sampler mask that selects both the header needed for
                    // scaling and the sampler number.
                    int mask = (int)keys.Current;

                    MeasureHeader header = mapHeader[mask];
                    // A missing header or scaling value ends the page at once, leaving its
                    // remaining samples unexported and the row counter at its current value.
                    if (header == null || header.FullScale == null || header.Limit == null || header.Offset == null)
                    {
                        Logger.error("UNABLE TO DECODE SAMPLE DUE FULLSCALE, LIMIT OR OFFSET MISSING!");
                        return row;
                    }
                    int sampler = SamplerUtility.getSamplerByMask(mask);
                    int inputByMask = (int)header.Input;
                    double fs = (double)header.FullScale;
                    double limit = (double)header.Limit;
                    double offset = (double)header.Offset;

                    bool invert = false;

                    MeasureReport report = mapReports[mask];
                    if (report == null)
                    {
                        Logger.error("UNABLE TO DECODE SAMPLE DUE MEASURE REPORT MISSING!");
                        return row;
                    }

                    // Raw values are converted with the header's input, limit, offset and full
                    // scale, never inverted.
                    double measure = MeasureUtility.getMeasureValue(report.Value, inputByMask, limit, offset, fs, invert);
                    double minima = MeasureUtility.getMeasureValue(report.Min, inputByMask, limit, offset, fs, invert);
                    double mean = MeasureUtility.getMeasureValue(report.Mean, inputByMask, limit, offset, fs, invert);
                    MeasureUtility.getMeasureValue(report.Median, inputByMask, limit, offset, fs, invert);
                    MeasureUtility.getMeasureValue(report.Mode, inputByMask, limit, offset, fs, invert);
                    double maxima = MeasureUtility.getMeasureValue(report.Max, inputByMask, limit, offset, fs, invert);
                    MeasureUtility.getMeasureValue(report.Sqm, inputByMask, limit, offset, fs, invert);

                    if (track.hasPageType(IPageType.COMMON) || track.hasPageType(IPageType.INTENSIVE))
                    {
                        // For common and intensive pages sampler n writes its value to column n +
                        // 1, right after the timestamp.
                        int column = sampler + 1;
                        if (txt != null)
                            txt.put(column, MathUtility.formatThreeValue(measure));

                        FidoMeasure m = mapMeasures[sampler];
                        if (m != null)
                        {
                            // The unit offset is added after the text value is written, so the
                            // text file keeps the unshifted value while the stored measure gets
                            // the shifted one.
                            double? offsetByUnit = m.MeasureOffset;
                            if (offsetByUnit != null)
                                measure += (double)offsetByUnit;
                            m.PushValue(ptr, measure);
                        }

                        ready = true;
                    }
                    else if (track.hasPageType(IPageType.REPORT))
                    {
                        // For report pages each sampler takes three columns of minimum, mean and
                        // maximum: sampler 1 starts at column 3, sampler 2 at column 6.
                        int column = 3 + (sampler - 1) * 3;
                        if (txt != null)
                            txt.put(column, MathUtility.formatThreeValue(minima), MathUtility.formatThreeValue(mean),
                                    MathUtility.formatThreeValue(maxima));

                        ready = true;
                    }
                    else
                    {
                        Logger.error("UNRECOGNIZED MEASURE TRACK %s", track);
                    }
                }

                // A row is counted and ended only if at least one sampler wrote to it.
                if (ready)
                {
                    row++;
                    if (txt != null)
                        txt.next();
                }
            }

            // After export the page's header map, report maps and measure list are emptied to
            // release memory; any exception during this clearing is ignored.
            try {
                mapHeader.Clear();
                IEnumerator<PageMeasure> it1 = listMeasures.GetEnumerator();
                while (it1.MoveNext()) {
                    it1.Current.ListReports.Clear();
                }
                listMeasures.Clear();
            } catch (Exception) {
            }

            return row;
        }


    }
}
