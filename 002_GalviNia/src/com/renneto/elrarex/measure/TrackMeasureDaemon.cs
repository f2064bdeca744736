/*
 * Runs an endless import loop that feeds new track measures and activity files of each device, and
 * activity files of each domain, to an ITrackMeasureExecutor. Each round hashes the list of device
 * and domain ids together with whether each one's import index exists. Only when that hash changes
 * and more than 100 MiB of disk is free does the round walk devices and then domains, bracketing
 * each phase and each key with the executor's start and stop calls. For each key an import index
 * is written as in progress, and the data is checked against DirectoryIndex or TrackMeasureIndex
 * files so that files and measure keys already handled are skipped. A completion record then
 * replaces the in-progress one if that index still exists. GLOBAL_CHECKSUM is the state shared
 * between rounds, and clearing it forces the next round to run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorneLor.id;
using TorneLor.io;
using TorneLor.matcher;
using TorneLor.util;
using TorneLor.utility;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.measure;
using GalviNia.message;
using GalviNia.message.bin;
using GalviNia.message.id;
using GalviNia.message.txt;
using GalviNia.utility;

namespace com.renneto.elrarex.measure {

    /// <summary>
    /// Reports itself to the monitor as always working and always killable. Its real work happens
    /// in run, which does not return while ForcefullyExit is true, and which sleeps forever after
    /// an exception.
    /// </summary>
    public class TrackMeasureDaemon : IMonitorable {
        private readonly ITrackMeasureExecutor executor;
        private readonly Logger fixLogger;
        private readonly Logger logger;
        private readonly string name;
        /// <summary>
        /// MD5 of the last id listing built by hasImportIndexChanges, and null means the next round
        /// runs regardless. pushImportIndex sets it back to null when an in-progress index has
        /// disappeared by the end of an import, so that key is tried again.
        /// </summary>
        private string GLOBAL_CHECKSUM = null;

        /// <summary>
        /// The executor receives fixLogger alongside logger on every track-measure import. It is
        /// named from logname with a _Fix suffix, or a fixed fallback name when logname is null,
        /// while logger uses logname as given.
        /// </summary>
        public TrackMeasureDaemon(ITrackMeasureExecutor executor, string logname, string name) {
            this.name = name;
            logger = new Logger(262144, logname);
            fixLogger = new Logger(262144, logname != null ? logname + "_Fix" : "ElrarexImporter_Fix");
            this.executor = executor;
        }

        /// <summary>
        /// Loop condition of run, read at the start of each round and again after each pause. A
        /// subclass returning false ends run after the current pause instead of looping.
        /// </summary>
        protected internal virtual bool ForcefullyExit {
            get { return true; }
        }
        /// <summary>
        /// Maps each numeric device id to its archive directory, sorted ascending. Directories are
        /// listed under FileSystem.Archive with FileSystem.DevicePattern, and the last group the
        /// *Device_* matcher returns is parsed as the id. A last group of "42" gives key 42, while
        /// "0", a negative number or non-numeric text (whose parse exception is swallowed) leaves
        /// the directory out. Two directories yielding the same id keep only the later one in
        /// listing order.
        /// </summary>
        public virtual IDictionary<int?, FileIO> ListDeviceDirectories {
            get {
                IDictionary<int?, FileIO> output = new SortedDictionary<int?, FileIO>();
                StringMatcher matcher = new StringMatcher("*Device_*");
                string pattern = FileSystem.DevicePattern;
                AFile parent = FileSystem.Archive;
                SortedSet<FileIO> dirs = FileSystem.Instance.listDirectories(parent, pattern);
                if (dirs != null && dirs.Count > 0) {
                    foreach (FileIO fio in dirs) {
                        IList<string> groups = matcher.matches(fio.Fullname, true, true);
                        if (groups != null && groups.Count > 0) {
                            int id = 0;
                            try {
                                id = int.Parse(groups[groups.Count - 1]);
                                if (id > 0) {
                                    output[id] = fio;
                                }
                            }
                            catch (Exception) {
                            }
                        }
                    }
                }
                return output;
            }
        }
        /// <summary>
        /// Same walk for Domain_* directories, keyed by the last matcher group as text. Null or
        /// whitespace-only ids are dropped, and a repeated id keeps the later directory. Keys are
        /// sorted by the default string comparer, which fixes the order in which run imports
        /// domains.
        /// </summary>
        public virtual IDictionary<string, FileIO> ListDomainDirectories {
            get {
                IDictionary<string, FileIO> output = new SortedDictionary<string, FileIO>();
                StringMatcher matcher = new StringMatcher("*Domain_*");
                AFile parent = FileSystem.Archive;
                SortedSet<FileIO> dirs = FileSystem.Instance.listDirectories(parent, "Domain_*");
                if (dirs != null && dirs.Count > 0) {
                    foreach (FileIO fio in dirs) {
                        IList<string> groups = matcher.matches(fio.Fullname, true, true);
                        if (groups != null && groups.Count > 0) {
                            string id = null;
                            try {
                                id = groups[groups.Count - 1];
                                if (id != null && id.Trim().Length > 0) {
                                    output[id] = fio;
                                }
                            }
                            catch (Exception) {
                            }
                        }
                    }
                }
                return output;
            }
        }
        public virtual Logger Logger {
            get { return logger; }
        }

        #region IMonitorable Members
        public bool Working {
            get { return true; }
        }

        public bool forcefullyKill() {
            return true;
        }
        #endregion

        public virtual void execute() {
        }
        private void tryFreeMemory(string name) {
        }

        /// <summary>
        /// True only when the device has no flash root, its activity root exists, and none of the
        /// activity root's listed subdirectories passes FileSystemUtility.existDirectory. A device
        /// with a flash root, or without an activity root, counts as having data, so importDevice
        /// goes on to ask the executor.
        /// </summary>
        private bool hasNotImportDeviceDatas(int? deviceID, Logger logger) {
            bool output = false;
            if (FileSystem.getDeviceFlashRoot(deviceID.Value)==null) {
                AFile parent = FileSystem.getActivityRoot(deviceID, true);
                if (parent != null) {
                    output = true;
                    List<string> dirs = FileSystemUtility.listDirs(parent.Path);
                    if (dirs != null && dirs.Count > 0) {
                        if (dirs.Exists(FileSystemUtility.existDirectory)) {
                            output = false;
                        }
                    }
                }
            }
            return output;
        }
        /// <summary>
        /// Domain counterpart without the flash-root check. It is true when the domain activity
        /// root exists but holds no subdirectory that passes existDirectory, and false when that
        /// root is missing.
        /// </summary>
        private bool hasNotImportDomainDatas(string domain, Logger logger) {
            bool output = false;
            AFile parent = FileSystem.getDomainActivityRoot(domain);
            if (parent != null) {
                output = true;
                List<string> dirs = FileSystemUtility.listDirs(parent.Path);
                if (dirs != null && dirs.Count > 0) {
                    if (dirs.Exists(FileSystemUtility.existDirectory)) {
                        output = false;
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Imports one device and returns whether any of the four page-type indexes or the activity
        /// index changed. The early exits after the in-progress write force a completion record.
        /// The normal path writes one only if the in-progress index still exists.
        /// </summary>
        private bool importDevice(int? deviceID) {
            // Cleared first so the skip and no-data messages are not tagged with the previous
            // device. The id is set only once the executor accepts the device.
            logger.DeviceID = null;
            // An index that exists but does not match *ON*PROGRESS* marks a finished import, so
            // the device is skipped. A missing index, or one left in progress by an interrupted
            // import, lets the import run again.
            if (FileSystem.existImportIndex(deviceID, true) && !FileSystem.importIndexContains(deviceID, true, "*ON*PROGRESS*")) {
                executor.stopDeviceImport(deviceID, false, logger);
                return false;
            }

            // Written before the emptiness and executor checks, so even a device rejected below
            // goes through pushImportIndex with forcefullyWrite and ends with a completion record.
            FileSystem.pushImportIndex(deviceID, true, "IMPORT-ON-PROGRESS OF \"%s (%s)\" IMPORTER..", name, executor.CurrentDomain);

            if (hasNotImportDeviceDatas(deviceID, logger)) {
                logger.info("DEVICE %s HAS NO DATA TO IMPORT!", deviceID);
                executor.stopDeviceImport(deviceID, false, logger);
                pushImportIndex(deviceID, true, true);
                return false;
            }

            if (!executor.startDeviceImport(deviceID, logger)) {
                logger.debug("DEVICE %s ISN'T IMPORTABLE USING IMPORTER \"%s\".", deviceID, name);
                executor.stopDeviceImport(deviceID, false, logger);
                pushImportIndex(deviceID, true, true);
                return false;
            }
            logger.debug("IMPORTING DEVICE-ID %s USING DOMAIN \"%s\"..", deviceID, executor.CurrentDomain);
            logger.DeviceID = deviceID;
            logger.info("LOOPING ON DEVICEID %s SEARCHING NEW MEASURES USING DOMAIN \"%s\"..", deviceID, executor.CurrentDomain);

            // One BinTrackMeasure template is reused for four passes. Each pass rewrites the key's
            // page type and measure type and names its TrackMeasureIndex after the page, so
            // report, intensive, common and resampled-intensive pages keep separate progress. Only
            // the report pass runs with gc false, and the full sampler mask stays set for all
            // four.
            bool changed = false;
            BinTrackMeasure input = new BinTrackMeasure();
            BinMeasureKey key = new BinMeasureKey();

            key.SamplerMask = ISampler.SAMPLER_FULLMASK;
            input.Key = key;
            string pageName = null;
            key.PageType = IPageType.PAGE_TYPE_REPORT;
            key.MeasureType = IMeasureType.MEASURE_TYPE_REPORT;
            pageName = IPageTypeID.getPageName(IPageType.PAGE_TYPE_REPORT);
            if (doTrackMeasure(deviceID.Value, input, pageName, false)) {
                logger.info("DETECTED REPORT-TRACK-MEASURE CHANGES FOR DEVICEID %d.", deviceID);
                tryFreeMemory("REPORT-TRACK-MEASURE IMPORT COMPLETE");
                changed = true;
            }

            key.PageType = IPageType.PAGE_TYPE_INTENSIVE;
            key.MeasureType = IMeasureType.MEASURE_TYPE_IOFF;
            pageName = IPageTypeID.getPageName(IPageType.PAGE_TYPE_INTENSIVE);
            if (doTrackMeasure(deviceID.Value, input, pageName, true)) {
                logger.info("DETECTED INTENSIVE-TRACK MEASURE CHANGES FOR DEVICEID %d.", deviceID);
                tryFreeMemory("INTENSIVE-TRACK MEASURE IMPORT COMPLETE");
                changed = true;
            }

            key.PageType = IPageType.PAGE_TYPE_COMMON;
            key.MeasureType = IMeasureType.MEASURE_TYPE_LONG;
            pageName = IPageTypeID.getPageName(IPageType.PAGE_TYPE_COMMON);
            if (doTrackMeasure(deviceID.Value, input, pageName, true)) {
                logger.info("DETECTED COMMON-TRACK-MEASURE CHANGES FOR DEVICEID %d.", deviceID);
                tryFreeMemory("COMMON-TRACK-MEASURE IMPORT COMPLETE");
                changed = true;
            }

            key.PageType = IPageType.PAGE_TYPE_RESAMPLED_INTENSIVE;
            key.MeasureType = IMeasureType.MEASURE_TYPE_IOFF;
            pageName = IPageTypeID.getPageName(IPageType.PAGE_TYPE_RESAMPLED_INTENSIVE);
            if (doTrackMeasure(deviceID.Value, input, pageName, true)) {
                logger.info("DETECTED RESAMPLED-INTENSIVE-TRACK MEASURE CHANGES FOR DEVICEID %d.", deviceID);
                tryFreeMemory("RESAMPLED-INTENSIVE-TRACK MEASURE IMPORT COMPLETE");
                changed = true;
            }

            // Activity files run last and share the changed flag, so the executor's stop call
            // learns whether any of the five passes changed an index.
            if (doActivity(deviceID, true, "Activity")) {
                logger.info("DETECTED ACTIVITY CHANGES FOR DEVICEID %d.", deviceID);
                changed = true;
            }

            executor.stopDeviceImport(deviceID, changed, logger);
            // With forcefullyWrite false, an in-progress index that vanished during the import
            // gets no completion record, and the next round retries the device.
            pushImportIndex(deviceID, true, false);
            return changed;
        }
        /// <summary>
        /// Replaces a key's import index with a completion line naming this importer and the
        /// executor's current domain. With forcefullyWrite false it first requires the index to
        /// still exist. If the index is gone, the key gets no completion record and GLOBAL_CHECKSUM
        /// is cleared, which makes the next round run even when the listing hash is unchanged.
        /// </summary>
        private void pushImportIndex(object key, bool isDevice, bool forcefullyWrite) {
            if (!forcefullyWrite && !FileSystem.existImportIndex(key, isDevice)) {
                logger.error("OPS... KEY %s HAS OTHER DATA TO IMPORT. REPEAT!", key);
                GLOBAL_CHECKSUM = null;
                return;
            }
            FileSystem.popImportIndex(key, isDevice);
            FileSystem.pushImportIndex(key, isDevice, "IMPORT COMPLETE ON \"%s (%s)\" IMPORTER", name, executor.CurrentDomain);
            logger.info("WROTE IMPORT.INDEX FOR KEY %s", key);
        }
        /// <summary>
        /// Domain version of importDevice, with only the activity pass. Unlike the device path, the
        /// in-progress marker is written only after the no-data and executor checks pass, so a
        /// rejected domain goes straight to a forced completion record. Returns whether the
        /// activity index changed.
        /// </summary>
        private bool importDomain(string domain) {
            logger.Domain = null;
            if (FileSystem.existImportIndex(domain, false) && !FileSystem.importIndexContains(domain, false, "*ON*PROGRESS*")) {
                logger.debug("DOMAIN \"%s\" IMPORT.INDEX ALREADY EXIST.", domain);
                executor.stopDomainImport(domain, false, logger);
                return false;
            }

            if (hasNotImportDomainDatas(domain, logger)) {
                logger.info("DOMAIN %s HAS NO DATA TO IMPORT!", domain);
                executor.stopDomainImport(domain, false, logger);
                pushImportIndex(domain, false, true);
                return false;
            }

            if (!executor.startDomainImport(domain, logger)) {
                logger.debug("DOMAIN %s ISN'T IMPORTABLE USING IMPORTER \"%s\".", domain, name);
                executor.stopDomainImport(domain, false, logger);
                pushImportIndex(domain, false, true);
                return false;
            }

            logger.Domain = domain;
            logger.info("LOOPING ON DOMAIN %s SEARCHING NEW ACTIVITIES..", domain);
            FileSystem.pushImportIndex(domain, false, "IMPORT-ON-PROGRESS OF \"%s (%s)\" IMPORTER..", name, executor.CurrentDomain);

            bool changed = false;
            if (doActivity(domain, false, "Activity")) {
                logger.info("DETECTED ACTIVITY CHANGES FOR DOMAIN %s.", domain);
                changed = true;
            }
            executor.stopDomainImport(domain, changed, logger);
            pushImportIndex(domain, false, false);
            return changed;
        }

        /// <summary>
        /// Imports changed activity files of one device or domain and returns whether the main
        /// index changed. It loads two DirectoryIndex files: one named by name for handled files,
        /// and one named name + "Error" for files moved to the import-error directory. A file is
        /// recorded as handled when its first message is a TxtActivity starting before the
        /// executor's minimum import date, or when the executor accepts its messages. Files with no
        /// readable messages stay unrecorded and are read again next round.
        /// </summary>
        protected internal virtual bool doActivity(object key, bool device, string name) {
            DirectoryIndex fixIndex = new DirectoryIndex(key, device, logger, name + "Error");
            fixIndex.takeKeys(true);
            DirectoryIndex index = new DirectoryIndex(key, device, logger, name);
            index.takeKeys(true);

            // Compared against the full start timestamp of the activity, not only its day as
            // doTrackMeasure does.
            DateTime minImportDate = executor.getMinImportDate(key);
            SortedSet<DirectoryIndex.FileKey> fileList = this.takeActivities(key, device, index, logger);
            if (fileList == null || fileList.Count == 0) {
                return false;
            }
            foreach (DirectoryIndex.FileKey fkey in fileList) {
                if (fkey != null && fkey.Name != null && fkey.Name.Trim().Length != 0 && index.hasFileChanges(fkey)) {
                    IList<TxtMessage> messages = this.getListActivityMessages(fkey, logger);
                    if (messages != null && messages.Count > 0) {
                        logger.info("NEW ACTIVITY \"%s\" OF %d ELEMENTS", fkey, messages.Count);
                        TxtMessage message = messages[0];
                        // Only the first message is inspected for the date. If it is not a
                        // TxtActivity, the file goes to the executor whatever its date.
                        if (message != null && message is TxtActivity) {
                            DateTime date = ((TxtActivity)message).ActivityDateTimeStart.Value;
                            if (date < minImportDate) {
                                logger.debug("ACTIVITY DATE \"%s\" BEFORE MIN IMPORT DATE \"%s\".", date, minImportDate);
                                index.pushKey(fkey);
                                logger.info("ACTIVITY \"%s\" ADDED TO INDEX FILE STORING", fkey);
                                continue;
                            }
                        }
                        if (executor.doActivity(messages, logger)) {
                            index.pushKey(fkey);
                            logger.info("ACTIVITY \"%s\" ADDED TO INDEX FILE STORING", fkey);
                        }
                        else {
                            logger.error("ERRORS DURING IMPORTING ACTIVITY \"%s\" DUE PREVIOUS ERRORS!", fkey);
                            FileIO fileio = FileSystem.Instance.get(fkey.File);
                            // A failed file that does not yet match *THE END* is treated as still
                            // being written and is left unrecorded for a later round. A complete
                            // one is moved under the import-error directory for this key. It
                            // enters the error index only if the move succeeded, so a failed move
                            // leaves it to be retried.
                            if (fileio.contains("*THE END*", true)) {
                                AFile _parent = FileSystem.getImportError(key, device, fkey.File.Name);
                                bool moved = fileio.move(_parent.Path);
                                logger.debug(moved, "MOVE FILE \"%s\" TO ERROR DIRECTORY \"%s\"", fileio, _parent);
                                if (moved) {
                                    fixIndex.pushKey(fkey);
                                    logger.info("ACTIVTY \"%s\" ADDED TO ERROR INDEX FILE STORING", fkey);
                                }
                            }
                            else {
                                logger.debug("ACTIVITY %s ISN'T COMPLETE... IMPORTER WILL RETRY LATER.", fkey);
                            }
                        }
                    }
                    if (messages != null) {
                        messages.Clear();
                    }
                }
            }
            if (fileList != null) {
                fileList.Clear();
            }
            // Only the main index decides the return value, so changes confined to the error index
            // are saved but report no change. Directory keys pushed or popped by
            // takeFileActivities also count, so a directory turning unchanged can report a change
            // with no file imported.
            bool output1 = index.hasChanges();
            if (output1) {
                if (index.putKeys()) {
                    logger.debug("FILE-INDEX \"%s\" CORRECTLY UPDATED.", name);
                }
                else {
                    logger.error("ERRORS DURING SAVING FILE-INDEX \"%s\" DUE PREVIOUS ERRORS!", name);
                }
            }
            if (fixIndex.hasChanges()) {
                if (fixIndex.putKeys()) {
                    logger.debug("ERROR-FILE-INDEX \"%s\" CORRECTLY UPDATED.", name);
                }
                else {
                    logger.error("ERRORS DURING SAVING ERROR-FILE-INDEX \"%s\" DUE PREVIOUS ERRORS!", name);
                }
            }
            return output1;
        }
        /// <summary>
        /// Reads every line of the file through a HeaderConverter into TxtHeader objects and
        /// returns their messages in file order. Returns null when the file does not exist or
        /// reading throws, and an empty list when the file exists but yields no headers. doActivity
        /// treats both cases as nothing to import.
        /// </summary>
        private IList<TxtMessage> getListActivityMessages(DirectoryIndex.FileKey file, Logger logger) {
            IList<TxtMessage> output = null;
            try {
                FileIO fileio = FileSystem.Instance.get(file.File);
                if (fileio.exists()) {
                    output = new List<TxtMessage>();
                    HeaderConverter<TxtMessage, TxtHeader> converter = new HeaderConverter<TxtMessage, TxtHeader>(typeof(TxtHeader));
                    IList<TxtHeader> list = fileio.takeln<TxtHeader, TxtMessage>(-1, converter);
                    if (list != null && list.Count > 0) {
                        foreach (TxtHeader header in list) {
                            TxtMessage message = header.Message;
                            output.Add(message);
                        }
                    }
                }
            }
            catch (Exception ex) {
                logger.exception(ex);
                logger.error("ERRORS READING LIST-ACTIVITY-MESSAGES \"%s\"", file);
                output = null;
            }
            return output;
        }
        /// <summary>
        /// Collects changed activity files for a device or domain. For devices the key is parsed
        /// into a number to pick the text-file pattern, while domains and unparsable keys use 0.
        /// Every subdirectory of the activity root is scanned, and for devices the FileSystem.Inbox
        /// directory is scanned too with the same pattern and index.
        /// </summary>
        private SortedSet<DirectoryIndex.FileKey> takeActivities(object key, bool device, DirectoryIndex index, Logger logger) {
            int deviceID = 0;
            try {
                if (device) {
                    // "" + key turns the int? or string key into text. For example, key 42 gives
                    // "42", which parses to 42.0 and is truncated to 42.
                    deviceID = (int)MathUtility.parseDouble("" + key).Value;
                }
            }
            catch (Exception) {
            }

            SortedSet<DirectoryIndex.FileKey> output = new SortedSet<DirectoryIndex.FileKey>();
            string pattern = FileSystem.getTxtPattern(deviceID);
            AFile parent = FileSystem.getActivityRoot(key, device);
            SortedSet<FileIO> sortedSet = FileSystem.Instance.listDirectories(parent);
            if (sortedSet != null && sortedSet.Count > 0) {
                foreach (FileIO fio in sortedSet) {
                    if (takeFileActivities(fio.Fullname, pattern, output, index, logger))
                        logger.debug("ACTIVITY DIRECTORY \"%s\" UNCHANGED.", fio.Fullname);
                    else logger.debug("ACTIVITY DIRECTORY \"%s\" CHANGED.", fio.Fullname);
                    fio.dispose();
                }
            }
            if (device) {
                // cerca in inbox dir, file non ancora processati
                AFile inbox = FileSystem.Inbox;
                if (takeFileActivities(inbox.Path, pattern, output, index, logger))
                    logger.debug("INBOX DEVICE \"%d\" DIRECTORY \"%s\" UNCHANGED.", deviceID, inbox);
                else logger.debug("INBOX DEVICE \"%d\" DIRECTORY \"%s\" CHANGED.", deviceID, inbox);
            }
            FileIO.disposeAll(sortedSet);
            return output;
        }
        /// <summary>
        /// Adds to output every file in the directory that matches pattern and is new or changed
        /// per index, and returns true when none was. A directory whose own key shows no change is
        /// skipped without listing its files. After a listing with no changed files the directory
        /// key is pushed, so the next scan skips it. Otherwise it is popped, so the directory keeps
        /// being listed.
        /// </summary>
        private bool takeFileActivities(string fullname, string pattern, SortedSet<DirectoryIndex.FileKey> output, DirectoryIndex index, Logger logger) {
            long begin = DateTimeHelperClass.CurrentUnixTimeMillis();
            DirectoryIndex.FileKey fkey = new DirectoryIndex.FileKey(fullname);
            fkey.recalc(false);
            if (!index.hasFileChanges(fkey)) {
                return true;
            }
            bool unchanged = true;
            IEnumerator<FileIO> iter = FileSystem.Instance.listFiles(fkey.File, pattern).GetEnumerator();
            while (iter.MoveNext()) {
                DirectoryIndex.FileKey key = new DirectoryIndex.FileKey(iter.Current.Fullname);
                key.recalc(true);
                if (index.hasFileChanges(key)) {
                    unchanged = false;
                    output.Add(key);
                }
            }
            if (unchanged)
                index.pushKey(fkey);
            else index.popKey(fkey);
            // begin is reused to hold the elapsed milliseconds, and listings slower than 2000 ms
            // are logged.
            begin = DateTimeHelperClass.CurrentUnixTimeMillis() - begin;
            if (begin > 2000) {
                logger.debug("DIRECTORY \"%s\" READ IN %d MILLISECONDS... BUSY TIME! :(", fkey, begin);
            }
            return unchanged;
        }
        /// <summary>
        /// Imports the measure keys found for one device and page type, and returns whether that
        /// page's TrackMeasureIndex changed. A key already in the index is skipped. A key is
        /// recorded without import when it lacks a begin or end time, begins on a day before the
        /// minimum import date, or has only missing pages. Keys for which no measures come back,
        /// and keys the executor rejects, stay unrecorded and are tried again next round.
        /// </summary>
        protected internal virtual bool doTrackMeasure(int deviceID, BinTrackMeasure input, string name, bool gc) {
            SearchHoleTrackMeasure search = new SearchHoleTrackMeasure(logger, deviceID, input);
            search.takeFiles(false, true, true);

            SortedSet<BinMeasureKey> keys = search.Keys;
            if (keys == null || keys.Count == 0) {
                return false;
            }

            TrackMeasureIndex index = new TrackMeasureIndex(deviceID, logger, name);
            // flashed holds the keys already recorded; when it is null, no key is skipped.
            SortedSet<BinMeasureKey> flashed = index.takeKeys(true);
            DateTime minImportDate = executor.getMinImportDate(deviceID);

            ImportHoleTrackMeasure import_ = new ImportHoleTrackMeasure(logger);
            foreach (BinMeasureKey key in keys) {
                if (flashed == null || !flashed.Contains(key)) {
                    if (key.BeginDateTime == null || key.EndDateTime == null) {
                        logger.debug("MEASURE KEY \"%s\" IS UNBOUNDED.", key);
                        index.pushKey(key);
                        logger.info("KEY \"%s\" ADDED TO INDEX FILE STORING", key);
                        continue;
                    }
                    else if (key.BeginDateTime.Value.Date < minImportDate) {
                        logger.debug("MEASURE KEY \"%s\" BEFORE MIN IMPORT DATE \"%s\".", key, minImportDate);
                        index.pushKey(key);
                        logger.info("KEY \"%s\" ADDED TO INDEX FILE STORING", key);
                        continue;
                    }
                    SortedSet<BinHeader> list = import_.getSetTrackMeasures(deviceID, key, false, true, null);
                    if (list == null || list.Count == 0) {
                        logger.dummy("MEASURE KEY \"%s\" IS INCOMPLETE, PLEASE WAIT NEXT LOOP.", key);
                        if(gc)tryFreeMemory("" + key);
                    }
                    else if (isOnlyMissing(list)) {
                        logger.debug("MEASURE KEY \"%s\" IS COMPLETELY MISSING..", key);
                        index.pushKey(key);
                        logger.info("KEY \"%s\" ADDED TO INDEX FILE STORING", key);
                    }
                    else {
                        logger.info("NEW MEASURE KEY \"%s\" FOUND OF %d ELEMENTS", key, list.Count);
                        // The calendar index is loaded anew for each key sent to the executor, and
                        // the matching event is passed along, or null when none matches.
                        MeasureCalendarEventIndex calendarIndex = new MeasureCalendarEventIndex(deviceID, logger);
                        calendarIndex.takeKeys(true);
                        BinMeasureCalendarEvent calendarEvent = calendarIndex.getEvent(key);
                        if (calendarEvent != null) {
                            logger.info("MEASURE-CALENDAR-EVENT \"%s\" MATCHING MEASURE-KEY \"%s\"", calendarEvent, key);
                        }

                        if (executor.doTrackMeasure(list, logger, fixLogger, calendarEvent)) {
                            index.pushKey(key);
                            logger.info("KEY \"%s\" ADDED TO INDEX FILE STORING", key);
                            // With gc, the index is saved right after each successful key, so
                            // progress survives a failure later in the loop. The report pass saves
                            // only at the end.
                            if (gc) {
                                index.putKeys();
                                tryFreeMemory("" + key);
                            }
                        }
                        else {
                            logger.error("ERRORS DURING IMPORTING KEY \"%s\" DUE PREVIOUS ERRORS!", key);
                        }
                    }
                    if (list != null) {
                        list.Clear();
                    }
                }
            }
            if (keys != null) {
                keys.Clear();
            }
            if (search != null) {
                search.clear();
            }

            // When the index changed it is saved once more. For the common page type, a successful
            // save is followed by compressing the device's flash pages for every key now in the
            // index.
            bool output = index.hasChanges();
            if (output) {
                if (index.putKeys()) {
                    if(input.Key.PageType == IPageType.PAGE_TYPE_COMMON) {
                        doCommonPageCompression(deviceID, index.Keys);
                    }
                    logger.debug("FILE-INDEX \"%s\" CORRECTLY UPDATED.", name);
                }
                else {
                    logger.error("ERRORS DURING SAVING FILE-INDEX \"%s\" DUE PREVIOUS ERRORS!", name);
                }
            }
            return output;
        }
        /// <summary>
        /// Builds one file pattern per measure key with FileSystem.getPagePattern and runs
        /// FileZipperOperation over the device flash root with those patterns as includes. Does
        /// nothing for a null id or an empty key set.
        /// </summary>
        private void doCommonPageCompression(int? deviceID, ISet<BinMeasureKey> keys) {
            if (deviceID == null || keys == null || keys.Count == 0){
                return;
            }
            AFile _root = FileSystem.getDeviceFlashRoot(deviceID.Value);
            logger.debug("COMPRIMING COMMON FLASH DIRECTORY %s", _root.Path);
            IList<string> filter = new List<string>();
            IEnumerator<BinMeasureKey> iter = keys.GetEnumerator();
            while (iter.MoveNext()) {
                BinMeasureKey bmKey = iter.Current;
                string bmFilter = FileSystem.getPagePattern(deviceID, bmKey);
                filter.Add(bmFilter);
            }
            string[] includes = new string[filter.Count];
            includes = filter.ToArray();
            new FileZipperOperation(_root.Path, includes, null, true, logger).execute();

        }

        /// <summary>
        /// Writes one line per device or domain id with the state of its import index. The checksum
        /// is built from this text, so it changes when the set of ids or an import index changes.
        /// </summary>
        private void pushDirectories(bool device, AStringBuilder output) {
            output.AppendLine();
            output.Append(device ? "DEVICES>" : "DOMAINS>");
            IEnumerable<object> ids = null;
            if (device) {
                // Device keys are int? values, which IEnumerable<T> covariance cannot turn into
                // objects, so Cast boxes them. The string domain keys convert to
                // IEnumerable<object> directly.
                ids = ListDeviceDirectories.Keys.Cast<object>();
            }
            else {
                ids = ListDomainDirectories.Keys;
            }
            IEnumerator<object> iter = ids.GetEnumerator();
            while (iter.MoveNext()) {
                object id = iter.Current;
                AFile import_ = FileSystem.getImportIndex(id, device);
                // Only whether the import index exists is written, for example "42 :O True".
                // Rewriting an existing index from in-progress to complete therefore leaves the
                // text, and the checksum, unchanged.
                output.Append(id + " :O " + (import_ != null && import_.exists())).AppendLine();
            }
        }
        /// <summary>
        /// Returns true on the first call, since GLOBAL_CHECKSUM starts null. Device ids come first
        /// and domain ids second, each in its dictionary's sorted order, so the same state always
        /// yields the same text.
        /// </summary>
        private bool hasImportIndexChanges() {
            long begin = DateTimeHelperClass.CurrentUnixTimeMillis();
            AStringBuilder output = new AStringBuilder(":)");
            pushDirectories(true, output);
            pushDirectories(false, output);
            bool output1 = false;
            // Hashes the listing of device ids and domain ids with their import index states. A
            // round runs only when that listing differs from the previous round or GLOBAL_CHECKSUM
            // has been cleared.
            string checksum = DigestorMD5.digestMD5("" + output);
            if (GLOBAL_CHECKSUM == null || !GLOBAL_CHECKSUM.Equals(checksum)) {
                GLOBAL_CHECKSUM = checksum;
                output1 = true;
            }
            else {
                logger.debug("NO IMPORT-INDEX-MD5 DIFFERENCE.");
            }
            begin = DateTimeHelperClass.CurrentUnixTimeMillis() - begin;
            logger.debug("GLOBAL CHECKSUM CALCULATED IN %s MILLISECONDS", begin);
            return output1;
        }
        /// <summary>
        /// Requires more than 100 * 1024 * 1024 = 104857600 free bytes. The logged figure uses
        /// integer division, so 150000000 bytes shows as 143 megabytes and passes, while exactly
        /// 104857600 bytes shows as 100 and fails.
        /// </summary>
        private bool hasFreeSpace() {
            long freeBytes = FileSystem.DiskFreeSpace;
            logger.debug("IMPORTING: %s MEGABYTES AVAILABLES ON DISK", freeBytes / (1024 * 1024));
            return freeBytes > 100 * (1024 * 1024);
        }

        /// <summary>
        /// Loops while ForcefullyExit is true. A round with a changed listing and enough disk
        /// imports each device with a positive id between startDevicesImport and stopDevicesImport,
        /// then each domain between startDomainsImport and stopDomainsImport. Every round, skipped
        /// or not, ends in MonitorUtility.sleeping(60123). An exception escaping a round is logged
        /// and flushed, and the thread then sleeps in an endless loop instead of returning.
        /// </summary>
        public virtual void run() {
            try {
                while (ForcefullyExit) {
                    if (hasImportIndexChanges() && hasFreeSpace()) {
                        executor.startDevicesImport(logger);
                        IDictionary<int?, FileIO> devices = ListDeviceDirectories;
                        if (devices != null && devices.Count > 0) {
                            foreach (KeyValuePair<int?, FileIO> entry in devices) {
                                int? key = entry.Key;
                                if (key != null && key > 0) {
                                    FileIO dir = entry.Value;
                                    // The logger's device tag is reset before and after each
                                    // device, so messages outside importDevice carry none.
                                    logger.DeviceID = null;
                                    long begin = DateTimeHelperClass.CurrentUnixTimeMillis();
                                    bool output = importDevice(key);
                                    if (output) {
                                        logger.info("CORRECTLY FOUND UNIMPORTED MEASURES OF DEVICEID %d..", key);
                                    }
                                    logger.DeviceID = null;
                                    begin = DateTimeHelperClass.CurrentUnixTimeMillis() - begin;
                                    // A device import is logged only when it changed something or
                                    // took more than 1000 ms.
                                    if (output || begin > 1000)
                                        logger.info("IMPORT DEVICE-ID %s IN %s MILLISECONDS (%s)", key, begin, output ? "CHANGES" : "NO CHANGES");
                                    dir.dispose();
                                }
                            }
                        }
                        if (devices != null)
                            FileIO.disposeAll(devices.Values);
                        executor.stopDevicesImport(logger);
                        executor.startDomainsImport(logger);
                        IDictionary<string, FileIO> _domains = ListDomainDirectories;
                        if (_domains != null && _domains.Count > 0) {
                            foreach (KeyValuePair<string, FileIO> _entry in _domains) {
                                string domain = _entry.Key;
                                if (domain != null) {
                                    FileIO _dir = _entry.Value;
                                    logger.DeviceID = null;
                                    logger.debug("IMPORTING DOMAIN %s IN DIRECTORY %s", domain, _dir);
                                    if (importDomain(domain)) {
                                        logger.info("CORRECTLY FOUND UNIMPORTED MEASURES OF DOMAIN %s..", domain);
                                    }
                                    _dir.dispose();
                                }
                            }
                        }
                        if (_domains != null)
                            FileIO.disposeAll(_domains.Values);
                        executor.stopDomainsImport(logger);
                    }
                    logger.debug("SLEEPING DUE MINUTE PAUSE..ZZzz");
                    MonitorUtility.sleeping(60123);
                }
            } catch (Exception ex) {
                logger.exception(ex);
                logger.flush();
                while (true) {
                    MonitorUtility.sleeping(60123);
                }
            }
        }

        /// <summary>
        /// True when every header with operation ID 104 carries a BinTrackMeasure whose page status
        /// is PAGE_MISSING. Headers with other operation IDs, or with null content, do not count,
        /// so a set without any such header also yields true. For example, two 104 headers both
        /// missing plus one other header gives true, while a single 104 header that is not missing
        /// gives false at once. A null or empty set gives false.
        /// </summary>
        public static bool isOnlyMissing(SortedSet<BinHeader> list) {
            if (list == null || list.Count == 0) {
                return false;
            }
            bool only = true;
            IEnumerator<BinHeader> iter = list.GetEnumerator();
            while (iter.MoveNext()) {
                BinHeader header = iter.Current;
                if (header.hasOperationID(104)){
                    BinTrackMeasure msg = header.getContent<BinTrackMeasure>();
                    if (msg != null && !msg.hasPageStatus(IPageStatus.PAGE_MISSING)) {
                        only = false;
                        break;
                    }
                }
            }
            return only;
        }
    }
}
