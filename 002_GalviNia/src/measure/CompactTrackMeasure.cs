/*
 * Compacts the stored track-measure page files of one device. For each measure key found by a hole
 * search, it loads the key's headers and merges headers whose time ranges chain end-to-start with
 * the same page status into one page, then rewrites the page files on disk. doTrackMeasure walks
 * the keys, and doCompact handles one key: doRead lists the files already on disk, and
 * doCompactTracks and pushPage plan a map from target file to headers. When the planned file set
 * differs from the existing one, the new files are written before the leftover old ones are
 * deleted, each locked with this instance as owner.
 */
using TorneLor.io;
using TorneLor.utility;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using System;
using System.Collections.Generic;
using GalviNia.utility;
using com.renneto.elrarex.measure;
using TorneLor.utility;

namespace GalviNia.measure
{

    public class CompactTrackMeasure : TrackMeasureDaemon
    {
        /// <summary>
        /// Flip-flop flag read by ForcefullyExit; it starts true.
        /// </summary>
        private bool first;
        public CompactTrackMeasure() : base(null, "CompactTrackMeasure", "CompactTrackMeasure")
        {
            this.first = true;
        }

        /// <summary>
        /// Alternates on every read: the getter returns the old value and inverts the field, so
        /// reads give true, false, true, and so on.
        /// </summary>
        protected internal override bool ForcefullyExit
        {
            get
            {
                bool r = this.first;
                this.first = !this.first;
                return r;
            }
        }

        /// <summary>
        /// Only pauses for 1500 ms; any exception thrown by the sleep is swallowed.
        /// </summary>
        public override void run()
        {
            try
            {
                MonitorUtility.sleeping(1500);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns false on every path, including after keys were compacted. A null or empty key
        /// set from the search ends the call early. Each key is compacted on its own, so a failure
        /// on one key is logged and the loop goes on to the next. Afterwards the key set and the
        /// search object are cleared.
        /// </summary>
        protected internal override bool doTrackMeasure(int deviceID, BinTrackMeasure input, String name, bool gc)
        {
            Logger logger = Logger;
            SearchHoleTrackMeasure searchHoleTrackMeasure = new SearchHoleTrackMeasure(
                logger, deviceID, input
            );
            searchHoleTrackMeasure.takeFiles(false, true, false);
            SortedSet<BinMeasureKey> sortedSet = searchHoleTrackMeasure.Keys;
            if (sortedSet == null || sortedSet.Count == 0)
            {//NESSUN'ELEMENTO DA CONVERTIRE!
                return false;
            }

            ImportHoleTrackMeasure importHoleTrackMeasure = new ImportHoleTrackMeasure(logger);
            foreach (BinMeasureKey key in sortedSet)
            {
                SortedSet<BinHeader> list = importHoleTrackMeasure.getSetTrackMeasures(deviceID, key, false, true, null);
                if (!doCompact(deviceID, logger, key, list))
                {
                    logger.info("ERRORS DURING COMPACTING KEY \"%s\"", key);
                }
                else
                {
                    logger.info("COMPACT SUCCESS FOR KEY \"%s\"", key);
                }
            }

            if (sortedSet != null)
            {
                sortedSet.Clear();
            }

            if (searchHoleTrackMeasure != null)
            {
                searchHoleTrackMeasure.clear();
            }
            return false;
        }

        /// <summary>
        /// Collects the existing page files of the key into one ordered set, the starting state for
        /// doCompact. It lists the date directories under the root for the key's page type, then
        /// the files in each that match the device/key pattern. The listing collections and each
        /// date folder are passed to dispose after their files are copied out.
        /// </summary>
        private SortedSet<FileIO> doRead(int deviceID, BinMeasureKey key)
        {
            SortedSet<FileIO> ret = new OrderSet<FileIO>();
            String pattern = FileSystem.getPagePattern(deviceID, key);
            AFile root = FileSystem.getPageRoot(deviceID, key.PageType.Value);
            SortedSet<FileIO> dates = FileSystem.Instance.listDirectories(root);
            if (dates != null && dates.Count > 0)
            {
                foreach (FileIO dateFolder in dates)
                {
                    AFile aFile = new AFile(dateFolder.Fullname);
                    SortedSet<FileIO> files = FileSystem.Instance.listFiles(aFile, pattern);
                    if (files != null && files.Count > 0)
                    {
                        foreach (FileIO file in files)
                        {
                            ret.Add(file);
                        }
                    }
                    FileIO.disposeAll(files);
                    dateFolder.dispose();
                }
            }
            FileIO.disposeAll(dates);
            return ret;
        }

        /// <summary>
        /// Returns true when the list is null or empty, when the files on disk already match the
        /// planned pages, or when all writes and deletions succeed; otherwise false. A grouping
        /// error stops before anything on disk is touched.
        /// </summary>
        private bool doCompact(int? deviceID, Logger logger, BinMeasureKey key, SortedSet<BinHeader> list)
        {
            if (list == null || list.Count == 0)
            {
                return true;
            }

            SortedSet<FileIO> input = doRead(deviceID.Value, key);

            IDictionary<FileIO, IList<BinHeader>> output =
                new SortedDictionary<FileIO, IList<BinHeader>>();

            if (!doCompactTracks(deviceID.Value, key, list, output))
            {
                logger.error("ERRORS COMPACTING %d TRACKS OF KEY \"%s\"", list.Count, key);
                return false;
            }

            // FileIO.Equals compares the existing files with the planned targets; when they match,
            // the key is already compacted and nothing is rewritten.
            bool equal = FileIO.Equals(input, output.Keys);
            if (!equal)
            {
                // Drops from input every file that is also a target, so the delete step removes
                // only files that are no longer wanted; without this, a freshly written page could
                // be deleted.
                removeMatchingFiles(input, output);

                // Writing comes first and deletion runs only if every write succeeded, so a failed
                // write leaves the old page files in place.
                if (!createPageFiles(logger, output))
                {
                    logger.error("ERRORS STORING COMPACTED PAGE FILES ON FILE-SYSTEM OF KEY \"%s\".", key);
                }
                else if (!deletePageFiles(logger, input))
                {
                    logger.error("ERRORS DELETING OLDIES PAGE FILES ON FILE-SYSTEM OF KEY \"%s\".", key);
                }
                else
                {
                    logger.debug("SUCCESSFULLY COMPACTED PAGE KEY \"%s\".", key);
                    equal = true;
                }
            }
            else
            {
                logger.debug("KEY \"%s\" ALREADY COMPACTED.", key);
            }
            return equal;
        }

        /// <summary>
        /// A null or empty output returns false. After a page fails, the loop stops before the next
        /// page, though the failing page still finishes its own try block. An existing file at the
        /// target is deleted before the headers are written with putln, and the lock taken with
        /// this as owner is released in finally.
        /// </summary>
        private bool createPageFiles(Logger logger, IDictionary<FileIO, IList<BinHeader>> output)
        {
            if (output == null || output.Count == 0)
            {
                return false;
            }
            bool ret = true;
            foreach (FileIO page in output.Keys)
            {
                if (!ret)
                {
                    break;
                }
                try
                {
                    page.@lock(this);
                    if (page.exists())
                    {
                        if (!page.delete())
                        {
                            logger.error("UNABLE TO DELETE FILE \"%s\" DUE PREVIOUS ERRORS", page);
                            ret = false;
                        }
                    }
                    IList<BinHeader> list = output[page];

                    if (list != null && list.Count > 0)
                    {
                        if (!page.putln("", list))
                        {
                            logger.error("UNABLE TO STORING %d PAGES INTO ONE FILE \"%s\" DUE PREVIOUS ERRORS", list.Count, page);
                            ret = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.exception(e);
                    logger.error("ERRORS STORING PAGE FILE \"%s\"..", page);
                    ret = false;
                }
                finally
                {
                    page.unlock(this);
                }
            }
            return ret;
        }

        /// <summary>
        /// Deletes each remaining old file that still exists, under this instance's lock. A null or
        /// empty input returns false, and once one deletion fails the rest are skipped. Files that
        /// no longer exist are passed over without locking.
        /// </summary>
        private bool deletePageFiles(Logger logger, ICollection<FileIO> input)
        {
            if (input == null || input.Count == 0)
            {
                return false;
            }
            bool ret = true;
            foreach (FileIO page in input)
            {
                if (!ret)
                {
                    break;
                }
                if (page.exists())
                {
                    try
                    {
                        page.@lock(this);
                        if (!page.delete())
                        {
                            logger.error("UNABLE TO DELETE FILE \"%s\" DUE PREVIOUS ERRORS", page);
                            ret = false;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.exception(e);
                        logger.error("ERRORS DELETING PAGE FILE \"%s\"..", page);
                        ret = false;
                    }
                    finally
                    {
                        page.unlock(this);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Iterates over a copy because removing from the SortedSet while enumerating it would
        /// throw. A file is dropped only when output maps it to a non-null list.
        /// </summary>
        private void removeMatchingFiles(SortedSet<FileIO> input, IDictionary<FileIO, IList<BinHeader>> output)
        {
            if (input == null || input.Count == 0)
            {
                return;
            }
            foreach (FileIO file in new List<FileIO>(input))
            {
                IList<BinHeader> value;
                if (output.TryGetValue(file, out value) && value != null)
                {
                    input.Remove(file);
                }
            }
        }

        /// <summary>
        /// Walks the headers in set order and groups consecutive ones into runs. A header joins the
        /// current run only when its BeginDateTime equals the run's current end and its PageStatus
        /// equals the run's status; otherwise the run is pushed and a new one starts. Example:
        /// 10:00-10:05, 10:05-10:10 and 10:12-10:15, all with status 1, give two pages, 10:00-10:10
        /// and 10:12-10:15.
        /// </summary>
        private bool doCompactTracks(int deviceID, BinMeasureKey key, SortedSet<BinHeader> input,
        IDictionary<FileIO, IList<BinHeader>> output)
        {
            IList<BinHeader> list = null;
            DateTime? beginDateTime = default(DateTime?);
            DateTime? endDateTime = default(DateTime?);
            // -1 means no run has started yet; list also stays null until the first header.
            int pageStatus = -1;
            bool ret = true;
            Logger logger = Logger;
            int max = 0;
            foreach (BinHeader header in input)
            {
                max++;
                BinTrackMeasure trackMeasure = header.getContent<BinTrackMeasure>();
                // A header carrying another key makes the result false, but it is still grouped
                // and pushed.
                if (!key.Equals(trackMeasure.Key))
                {
                    logger.error("EXACT KEY \"%s\" IS DIFFERENT FROM MEASURE KEY \"%s\" OF %d MESSAGES!", key, trackMeasure.Key, max);
                    ret = false;
                }
                // The nullable Equals treats two nulls as equal, so a run whose end is null can
                // only be extended by a header whose begin is also null.
                if (list != null && endDateTime.Equals(trackMeasure.BeginDateTime) && pageStatus == trackMeasure.PageStatus)
                {
                    endDateTime = trackMeasure.EndDateTime;
                    list.Add(header);
                }
                else
                {
                    if (list != null)
                    {
                        pushPage(deviceID, key, output, beginDateTime, endDateTime, pageStatus, list);
                    }
                    beginDateTime = trackMeasure.BeginDateTime;
                    endDateTime = trackMeasure.EndDateTime;
                    pageStatus = trackMeasure.PageStatus.Value;
                    list = new List<BinHeader>();
                    list.Add(header);
                }
            }
            // Flushes the last run, which the loop never pushes itself.
            if (list != null)
            {
                pushPage(deviceID, key, output, beginDateTime, endDateTime, pageStatus, list);
            }
            return ret;
        }

        /// <summary>
        /// Maps the run's time range and status to a page file through FileSystem and records the
        /// run under it in output. A run with neither a begin nor an end time is dropped and not
        /// recorded.
        /// </summary>
        private void pushPage(int deviceID, BinMeasureKey key, IDictionary<FileIO, IList<BinHeader>> output,
          DateTime? beginDateTime, DateTime? endDateTime, int status, IList<BinHeader> values)
        {
            if (!beginDateTime.HasValue && !endDateTime.HasValue)
            {
                return;
            }

            Logger logger = Logger;

            logger.debug("PUSHING PAGE BETWEEN %s AND %s STATUS %d..", beginDateTime, endDateTime, status);

            AFile aFile = FileSystem.getDevicePage(deviceID, key, beginDateTime, endDateTime, status);
            FileIO page = FileSystem.Instance.@get(aFile);
            // A duplicate target is logged and the run's headers are appended to the earlier
            // run's list, so no headers are lost from the output.
            if (output.ContainsKey(page))
            {
                logger.error("PAGE FILE \"%s\" ALREADY EXIST!", page);
                foreach (BinHeader value in values)
                {
                    output[page].Add(value);
                }
            }
            else
            {
                output[page] = values;
            }
        }

    }

}
