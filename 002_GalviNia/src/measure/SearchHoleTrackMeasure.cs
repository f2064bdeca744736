/*
 * Finds the holes in a device's stored track-measure pages, meaning the parts of one input
 * request's time range and sampler mask that no stored page covers. takeFiles or takeReportFiles
 * list the page directories under the device root, parse each matching file name into a
 * PageFileKey, and keep the keys that fall inside the input key in the nested ListPageFileKey,
 * compacting contiguous pages as they go. intersect then asks that store, for each sampler, which
 * parts of the input range are uncovered, merges equal holes across samplers, and drops holes that
 * are degenerate or carry other key dates. The input measure and its key are shared mutable state:
 * intersect may fill in its sampler mask, and takeReportFiles rewrites its key dates while it
 * runs. A scan has to run before intersect, because an empty store makes the whole input one hole.
 */
namespace GalviNia.measure {

	using System;
	using System.Collections.Generic;
	using TorneLor.utility;
	using TorneLor.io;
	
	using GalviNia;
    using GalviNia.io;
	using GalviNia.logger;
	using GalviNia.message.bin;
    using GalviNia.message.id;
    using TorneLor.util;
    using TorneLor.matcher;

    public class SearchHoleTrackMeasure {

		/// <summary>
		/// Milliseconds one directory scan in takeFiles may take before its timing is logged at
		/// debug level.
		/// </summary>
		private const int ACCEPTABLE_TIME = 1500;
		private readonly int? deviceID;
		private readonly string devicePath;
		private readonly Logger logger;
		/// <summary>
		/// Store of parsed page keys, filled by takeFiles and the pushPage methods and read by
		/// Keys, size, clearPresents and intersect.
		/// </summary>
		internal readonly ListPageFileKey memory;
		/// <summary>
		/// The request whose key, range and types drive every filter; it can be replaced through
		/// Input and is modified in place by intersect and takeReportFiles.
		/// </summary>
		private BinTrackMeasure input;

        public SearchHoleTrackMeasure(Logger logger, int? deviceID, BinTrackMeasure input) {
			this.logger = logger;
			this.deviceID = deviceID;
			this.input = input;
			// memory keeps a back-reference to this instance so it can read input and logger and
			// call isInKey when pages are pushed.
			this.memory = new ListPageFileKey(this);
		}

		/// <summary>
		/// Reads pages from an explicit device path instead of the root derived from deviceID;
		/// takeFiles still reads deviceID.Value for its file pattern, so deviceID must be non-null
		/// there too.
		/// </summary>
		public SearchHoleTrackMeasure(Logger logger, int? deviceID, BinTrackMeasure input, string devicePath) : this(logger, deviceID, input) {
			this.devicePath = devicePath;
		}

		/// <summary>
		/// devicePath wins when set; otherwise deviceID.Value is used, which throws
		/// InvalidOperationException if deviceID is null.
		/// </summary>
		private AFile PageRoot {
			get {
				if (devicePath != null) {
					return FileSystem.getPageRoot(devicePath, input.PageType);
				}
				return FileSystem.getPageRoot(deviceID.Value, input.PageType);
			}
		}

        /// <summary>
        /// Projects each stored page onto a new BinMeasureKey with the page's key dates and sampler
        /// mask plus the input's measure and page types; keys that compare equal in the sorted
        /// result collapse into one entry.
        /// </summary>
        public virtual SortedSet<BinMeasureKey> Keys
        {
            get
            {
                SortedSet<BinMeasureKey> result = new OrderSet<BinMeasureKey>();
                if (memory.memory != null && memory.memory.Count > 0)
                {
                    foreach (PageFileKey key in memory.memory)
                    {
                        BinMeasureKey target = new BinMeasureKey();
                        target.BeginDateTime = key.KeyStartDateTime;
                        target.EndDateTime = key.KeyEndDateTime;
                        target.MeasureType = input.MeasureType;
                        target.PageType = input.PageType;
                        target.SamplerMask = key.SamplerMask;
                        result.Add(target);
                    }
                }
                return result;
            }
        }

        public virtual Logger Logger
        {
            get
            {
                return this.logger;
            }
        }

        public virtual BinTrackMeasure Input
        {
            get
            {
                return this.input;
            }
            set
            {
                this.input = value;
            }
        }


        public override string ToString()
        {
            return memory.ToString();
        }

        public virtual int size()
        {
            return memory.size();
        }

        public virtual void clear()
        {
            memory.clear();
        }

        public virtual void clearPresents()
        {
            // memory is assigned in the constructor, so in practice the empty check is what
            // returns early.
            if (memory == null || memory.Empty)
            {
                return;
            }
            // Iterates a copy because removing from the set while enumerating it would throw.
            foreach (PageFileKey key in new List<PageFileKey>(memory.memory))
            {
                if (key.PagePresent)
                {
                    memory.memory.Remove(key);
                }
            }
        }

        /// <summary>
        /// Returns the holes of the input request: the whole input when nothing is stored,
        /// otherwise the per-sampler uncovered parts from memory.intersect, then filtered by the
        /// checks in the loop below.
        /// </summary>
        public virtual IList<BinTrackMeasure> intersect()
        {
            IList<BinTrackMeasure> result = new List<BinTrackMeasure>();
            // A missing or zero sampler mask is replaced on the input key itself with the full
            // mask, so later callers also see the filled-in value.
            if (input.Key.SamplerMask == null || input.Key.SamplerMask == 0)
            {
                input.Key.SamplerMask = ISampler.SAMPLER_FULLMASK;
            }
            if (memory.Empty)
            {
                // With no stored pages the entire request counts as one hole, still subject to the
                // cyclic-track and date checks below.
                result.Add(input);
            }
            else
            {
                // Compaction first merges contiguous pages, so the difference works on fewer and
                // longer spans.
                memory.compact();
                DateTime? lowerKeyDateTime = input.BeginDateTime;
                DateTime? upperKeyDateTime = input.EndDateTime;
                IList<BinTrackMeasure> trackMeasureIntersection = memory.intersect(lowerKeyDateTime, upperKeyDateTime);
                ((List<BinTrackMeasure>) result).AddRange(trackMeasureIntersection);
            }
            // For cyclic-track inputs, this removes holes whose key lacks a begin or an end date.
            memory.excludeUnboundCyclicTrackRequests(result);

            if (result != null && result.Count > 0)
            {
                int i = 0;
                // Iterates a copy so result can shrink inside the loop.
                foreach (BinTrackMeasure target in new List<BinTrackMeasure>(result))
                {
                    BinMeasureKey holekey = target.Key;
                    BinMeasureKey inputkey = input.Key;
                    
                    logger.info(string.Format("INTERSECT HOLE #{0} KEY=({1}) PAGE=({2}, {3})..", new object[]{ i, target.Key, target.BeginDateTime, target.EndDateTime }), new object[]{ ++i, target.Key, target.BeginDateTime, target.EndDateTime });
                    // A hole whose key begin equals its key end spans nothing and is discarded.
                    if(holekey.BeginDateTime != null) if(holekey.EndDateTime != null) if(holekey.BeginDateTime.Equals(holekey.EndDateTime))
                    {
                         logger.error(string.Format("DETECTED MISMATCHING HOLE DUE KEY-DATES ARE BOTH {0}",target.Key.BeginDateTime), target.Key.BeginDateTime);
                         result.Remove(target);
                         continue;
                    }
                    // The same rule applied to the page dates: equal begin and end means an empty
                    // hole.
                    if(target.BeginDateTime != null) if(target.EndDateTime != null) if(target.BeginDateTime.Equals(target.EndDateTime))
                    {
                         logger.error(string.Format("DETECTED MISMATCHING HOLE DUE PAGE-DATES ARE BOTH {0}",target.BeginDateTime),target.BeginDateTime);
                         result.Remove(target);
                         continue;
                    }

                    // Only when the input key has both dates must every hole carry exactly those
                    // key dates; any mismatch removes the hole.
                    if(inputkey.BeginDateTime != null) if(inputkey.EndDateTime != null) if(!CompareUtility.areEquals(inputkey.BeginDateTime, holekey.BeginDateTime) || !CompareUtility.areEquals(inputkey.EndDateTime, holekey.EndDateTime))
                    {
                        logger.error("DETECTED MISMATCHING HOLE DUE HOLE-KEY-DATES " + string.Format("({0}, {1}) ARE NOT THE SAME OF INPUT-KEY-DATES ", new object[]{ holekey.BeginDateTime, holekey.EndDateTime} ) + string.Format("({0}, {1})",new object[]{ inputkey.BeginDateTime, inputkey.EndDateTime }), new object[]{ holekey.BeginDateTime, holekey.EndDateTime, inputkey.BeginDateTime, inputkey.EndDateTime } );
                        result.Remove(target);
                    }
                }
            }
            return result;
        }

        public virtual void pushPage(BinTrackMeasure measure, bool divideSamplerMask, string name)
        {
            memory.pushPage(measure, divideSamplerMask, name);
        }

        public virtual void pushListPages(ICollection<BinTrackMeasure> list, bool divideSamplerMask)
        {
            memory.pushListPages(list, divideSamplerMask);
        }

        /// <summary>
        /// Decides whether a parsed page belongs to the request. Without both key dates on the
        /// input, every page passes the date test. Otherwise the key-date comparison through
        /// CompareUtility must give 0 and the page span must touch the key span. Finally the page
        /// passes if the input mask and the page mask are not both zero.
        /// </summary>
        private bool isInKey(PageFileKey page)
        {
            BinMeasureKey key = input.Key;
            bool result = !hasKeyDates();

            if (!result && CompareUtility.compare(CompareUtility.compare(0, key.BeginDateTime, page.KeyStartDateTime), key.EndDateTime, page.KeyEndDateTime) == 0)
            {
                DateTime? lower = key.BeginDateTime;
                DateTime? upper = key.EndDateTime;
                
                // For common pages the key window is widened by ten minutes on each side; a key
                // ending at 12:00 gets a window that reaches 12:10.
                if(input != null && input.PageType == IPageType.PAGE_TYPE_COMMON)
                {
                    lower = DateUtility.addTime((DateTime)lower, DateUtility.CALENDAR.MINUTE, -10);
                    upper = DateUtility.addTime((DateTime)upper, DateUtility.CALENDAR.MINUTE, 10);
                }
                
                if (CompareUtility.isTouch(lower, upper, page.PageStartDateTime, page.PageEndDateTime))
                {
                    result = true;
                }
            }
            // A null key or a null mask falls back to the full mask.
            int checkSamplerMask = key != null && key.SamplerMask != null ? key.SamplerMask.Value : ISampler.SAMPLER_FULLMASK;
            if (result)
            {
                int pageSamplerMask = page.SamplerMask;
                // Bitwise OR, so the test fails only when both masks are zero; an input mask of 0
                // and a page mask of 2 give 2 and pass.
                result = (checkSamplerMask | pageSamplerMask) != 0;
            }
            return result;
        }

		/// <summary>
		/// True only when the input key exists and has both a begin and an end date; isInKey and
		/// takeFiles branch on it.
		/// </summary>
		private bool hasKeyDates() {
			BinMeasureKey k = input.Key;
			if(k != null) if(k.BeginDateTime != null) if(k.EndDateTime != null) {
			            return true;
        }
        
			return false;
		}

        /// <summary>
        /// With both bounds set on different days, scans one whole day at a time, each time with
        /// the input key set to that slice. For example, bounds at day 1 00:00 and day 3 00:00 give
        /// two scans, day 1 to day 2 and day 2 to day 3. The last slice always spans a whole day,
        /// so it can end after upper.
        /// </summary>
        public virtual void takeReportFiles(DateTime? lower, DateTime? upper, bool divideSamplerMask, bool clear, bool fileSystemCompact)
        {
            if (lower != null && upper != null)
            {
                // The caller's key dates are saved so they can be restored after the loop.
                DateTime? beginDateTime = input.Key.BeginDateTime;
                DateTime? endDateTime = input.Key.EndDateTime;
                
                if(!(DateUtility.dayDiff(lower.Value, upper.Value) == 0)) while (lower < upper)
                {
                    DateTime current = DateUtility.addDate(lower.Value, DateUtility.CALENDAR.DAY, 1);
                    // takeFiles and isInKey read these key dates, so both the file pattern and the
                    // acceptance test narrow to this slice; clear is passed to every slice, so
                    // with clear set only the last slice's pages remain.
                    input.Key.BeginDateTime = lower;
                    input.Key.EndDateTime = current;
                    takeFiles(divideSamplerMask, clear, fileSystemCompact);
                    lower = current;
                }
                else 
                {
                    // When both bounds fall on the same day, a single scan runs with the key left
                    // unchanged.
                    takeFiles(divideSamplerMask, clear, fileSystemCompact);
					return;
                }
                
                
                // Restores the caller's key dates after the day loop.
                input.Key.BeginDateTime = beginDateTime;
                input.Key.EndDateTime = endDateTime;
                return;
            }
            // Without both bounds, one scan uses the key as it stands.
            takeFiles(divideSamplerMask, clear, fileSystemCompact);
        }
        
		/// <summary>
		/// Lists each directory under PageRoot and the files in it that match pattern, deletes
		/// empty files, and parses the rest into memory through pushFile, compacting after each
		/// directory. With fileSystemCompact set, non-report files are also queued in a
		/// MeasurePageMerger, which merges once at the end if it reports Mergeble.
		/// </summary>
		public virtual void takeFiles(bool divideSamplerMask, bool clear, bool fileSystemCompact) {
			if (clear) {
				memory.clear();
			}
			string pattern = null;
			// The generic pattern always parses names in pushFile, while the narrower key pattern,
			// when the key has both dates, only selects which files are listed.
			string patternHole = FileSystem.getPagePattern(deviceID.Value, input.PageType, input.MeasureType);
			if (hasKeyDates()) {
				pattern = FileSystem.getPagePattern(deviceID, input.Key);
			} else {
				pattern = patternHole;
			}
			int totalDays = 0;
			int totalMeasures = 0;
			MeasurePageMerger fileSystemCompactor = new MeasurePageMerger();
			AFile root = this.PageRoot;
			SortedSet<FileIO> directories=FileSystem.Instance.listDirectories(root);
            if (directories != null && directories.Count > 0)
            {
                foreach(FileIO directory in directories)
                {
                    // Timing is measured per directory and only reported above ACCEPTABLE_TIME.
                    long time = DateTimeHelperClass.CurrentUnixTimeMillis();										
                    totalDays++;
                    AFile path = new AFile(directory.Fullname);
                    SortedSet<FileIO> files = FileSystem.Instance.listFiles(path, pattern);
                    foreach(FileIO file in files)
                    {
                        totalMeasures++;
                        // Zero-length files are logged, deleted and never parsed.
                        if (FileSystemUtility.FileLength(file.File) <= 0L)
                        {
                            logger.error(string.Format("DISCOVERED EMPTY FILE {0}..",file.File), file.File);
                            logger.info(file.delete(), "DELETE EMPTY FILE");
                            continue;
                        }
                        if(fileSystemCompact && input != null)
                        {
                            if(input.PageType != IPageType.PAGE_TYPE_REPORT)
                            {
                                fileSystemCompactor.pushPage(file.File, logger);
                            }
                        }
                        string name = file.Name;
                        memory.pushFile(input.PageType, patternHole, name, divideSamplerMask);
                    }					
                    // File handles for this directory are released before compaction and before
                    // the next directory is listed.
                    FileIO.disposeAll(files);					
                    // Merges contiguous pages directory by directory; compact returns at once when
                    // the size has not changed since its last run.
                    memory.compact();
                    
                    
                    time = DateTimeHelperClass.CurrentUnixTimeMillis() - time;
                    if (time > ACCEPTABLE_TIME)
                    {
                        logger.debug(string.Format("DIRECTORY \"{0}\" READ, COMPACTED SIZE {1} ", path, memory.size()) + string.Format("IN {0} MILLISECONDS... BUSY TIME! :(",time), path, memory.size(), time);
                    }
                    directory.dispose();
                }
            }
			FileIO.disposeAll(directories);
			// The merge runs once, after all directories are read and disposed.
			if (fileSystemCompactor.Mergeble) {
				bool merged=fileSystemCompactor.merge(logger);
                logger.info(merged, "MERGE DURING SEARCHING PAGES");
			}
			
            // The merger is cleared whether or not a merge ran.
            fileSystemCompactor.clear();
		}

        /// <summary>
        /// Sorted set of PageFileKey entries with the operations that add them from measures or
        /// file names, merge contiguous entries, and compute per-sampler differences against a
        /// requested range.
        /// </summary>
        internal class ListPageFileKey
        {
            internal readonly SortedSet<PageFileKey> memory;
            private readonly SearchHoleTrackMeasure outerInstance;
            /// <summary>
            /// Entry count recorded by the last compact call; compact skips its work when the
            /// current count equals it.
            /// </summary>
            private int lastCompactSize;
            /// <summary>
            /// Layout of the date sections in page file names: two-digit year, then month, day,
            /// hour, minute and second.
            /// </summary>
            private readonly string DATETIME_FORMATTER = "yyMMddHHmmss";

            internal ListPageFileKey(SearchHoleTrackMeasure outerInstance)
            {
                this.outerInstance = outerInstance;
                memory = new OrderSet<PageFileKey>();
                lastCompactSize = 0;
            }

            public virtual bool Empty
            {
                get
                {
                    return memory.Count == 0;
                }
            }

            public override string ToString()
            {
                return memory.ToString();
            }

            public virtual int size()
            {
                return memory.Count;
            }

            internal virtual void clear()
            {
                memory.Clear();
            }

            /// <summary>
            /// Walks pages in sorted order and merges each one into the previous page when both
            /// share the same key. It returns true when the count differs from the count recorded
            /// by the previous compaction.
            /// </summary>
            internal virtual bool compact()
            {
                if (lastCompactSize == memory.Count)
                {
                    return false;
                }
                // A single entry cannot merge, so only its count is recorded.
                if (memory.Count == 1)
                {
                    lastCompactSize = 1;
                    return false;
                }
                SortedSet<PageFileKey> pages = new OrderSet<PageFileKey>();
                PageFileKey last = null;
                foreach (PageFileKey page in memory)
                {
                    if (last != null && last.hasSameKey(page))
                    {
                        // A previous page without an end date is dropped and replaced by the
                        // current one rather than merged.
                        if (last.PageEndDateTime == null)
                        {
                            pages.Remove(last);
                            last = page;
                        }
                        else if (page.PageEndDateTime == null || last.PageEndDateTime.Equals(page.PageStartDateTime))
                        {
                            // Merging needs a contiguous page (previous end equals current start)
                            // or an open-ended current page, and equal status. The merged key
                            // takes the previous start and the current end, so an open current end
                            // stays open.
                            if (last.PageStatus == page.PageStatus)
                            {
                                pages.Remove(last);
                                string name = "COMPACTED";
                                // For example, 10:00–11:00 and 11:00–12:00 with the same key and
                                // status become one 10:00–12:00 entry named COMPACTED.
                                last = new PageFileKey(last.KeyStartDateTime, last.KeyEndDateTime, last.SamplerMask, last.PageStartDateTime, page.PageEndDateTime, last.PageStatus, name);
                            }
                            else
                            {
                                last = page;
                            }
                        }
                        else
                        {
                            last = page;
                        }
                    }
                    else
                    {
                        last = page;
                    }
                    // Whatever is current, merged or not, is added; a merged key replaces the
                    // predecessor removed just above.
                    pages.Add(last);
                }
                // memory is rewritten only when merging changed the count.
                if (pages.Count != size())
                {
                    memory.Clear();
                    foreach(PageFileKey page in pages)
                    {
                        memory.Add(page);
                    }
                    pages.Clear();
                }
                bool responce = lastCompactSize != memory.Count;
                lastCompactSize = memory.Count;
                return responce;
            }

            /// <summary>
            /// True only for non-empty text made entirely of the character: "000" with '0' is true,
            /// "" and "010" are false.
            /// </summary>
            internal virtual bool containsAll(string text, char character)
            {
                if (text == null || text.Length == 0)
                {
                    return false;
                }
                bool responce = true;
                for (int i = 0; i < text.Length; i++)
                {
                    if (character != text[i])
                    {
                        responce = false;
                        break;
                    }
                }
                return responce;
            }

            /// <summary>
            /// ORs the sampler masks of all measures, writes the union into the last measure's key,
            /// and returns that measure, so masks 1 and 4 give 5. Returns null for an empty list or
            /// a zero union. Every mask must be non-null, because .Value is read.
            /// </summary>
            internal virtual BinTrackMeasure getBinTrackMeasure(IList<BinTrackMeasure> list)
            {
                if (list == null || list.Count == 0)
                {
                    return null;
                }
                int samplerMask = 0;
                BinTrackMeasure responce = null;
                foreach (BinTrackMeasure measure in list)
                {
                    responce = measure;
                    samplerMask |= responce.Key.SamplerMask.Value;
                }
                if (samplerMask == 0)
                {
                    return null;
                }
                responce.Key.SamplerMask = samplerMask;
                return responce;
            }

            /// <summary>
            /// Null or empty text, and sections made only of zeros or only of nines, give null,
            /// which means no date. Any other text must match the format exactly, or ParseExact
            /// throws a FormatException that pushFile catches.
            /// </summary>
            internal virtual DateTime? getDate(string text)
            {
                if (text == null || text.Length == 0)
                {
                    return null;
                }
                if (containsAll(text, '0') || containsAll(text, '9'))
                {
                    return null;
                }
                return DateTime.ParseExact(text, DATETIME_FORMATTER, System.Globalization.CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Unpacks the measure's key; its PageType, SamplerMask and the measure's PageStatus
            /// must be non-null, because .Value is read.
            /// </summary>
            public virtual void pushPage(BinTrackMeasure measure, bool divideSamplerMask, string name)
            {
                BinMeasureKey key = measure.Key;
                pushPage(key.PageType.Value, key.BeginDateTime, key.EndDateTime, key.SamplerMask.Value, measure.BeginDateTime, measure.EndDateTime, measure.PageStatus.Value, divideSamplerMask, name);
            }

            public virtual void pushListPages(ICollection<BinTrackMeasure> list, bool divideSamplerMask)
            {
                if (list == null || list.Count == 0)
                {
                    return;
                }
                foreach (BinTrackMeasure measure in list)
                {
                    pushPage(measure, divideSamplerMask, "UNKNOWN");
                }
            }

            /// <summary>
            /// Adds a key when all four of its dates are null, or when isInKey accepts it;
            /// otherwise the key is logged and dropped.
            /// </summary>
            internal virtual void pushPage(PageFileKey key)
            {
                if (key.KeyStartDateTime == null && key.KeyEndDateTime == null && key.PageStartDateTime == null && key.PageEndDateTime == null)
                {
                    memory.Add(key);
                }
                else if (outerInstance.isInKey(key))
                {
                    memory.Add(key);
                }
                else
                {
                    outerInstance.logger.error(string.Format("PAGE FILE KEY {0} NOT INSIDE KEY {1}", key, outerInstance.input.Key), key, outerInstance.input.Key);
                }
            }
            
            /// <summary>
            /// Builds keys from parsed fields. Cyclic-track pages without both key dates are
            /// dropped without logging. For page type 4, a key with only one date has both cleared
            /// to null. Without divideSamplerMask one key holds the whole mask; with it, one key is
            /// made per SAMPLERS entry that shares a bit with the mask.
            /// </summary>
            public virtual void pushPage(int pageType, DateTime? keyStartDateTime, DateTime? keyEndDateTime, int samplerMask, DateTime? pageStartDateTime, DateTime? pageEndDateTime, int pageStatus, bool divideSamplerMask, string name) {
				if (IPageTypeID.isCyclicTrack(pageType)) {
					if (keyStartDateTime == null || keyEndDateTime == null) {
						return;
					}
				}
				if (4 == pageType) {
					if (keyStartDateTime == null || keyEndDateTime == null) {
						keyStartDateTime = null;
						keyEndDateTime = null;
					}
				}
				if (!divideSamplerMask) {
					PageFileKey key = new PageFileKey(keyStartDateTime, keyEndDateTime, samplerMask, pageStartDateTime, pageEndDateTime, pageStatus, name);
					this.pushPage(key);
					return;
				}
				// A mask that overlaps two SAMPLERS entries yields two keys that differ only in
				// their sampler value.
				foreach (int sampler in ISampler.SAMPLERS) {
					if ((sampler & samplerMask) != 0) {
					         PageFileKey key = new PageFileKey(keyStartDateTime, keyEndDateTime, sampler, pageStartDateTime, pageEndDateTime, pageStatus, name);
					         this.pushPage(key);
                    }
				}
			}

            /// <summary>
            /// Matches the file name against the pattern, reads six sections, and pushes the
            /// resulting key; a name that does not match is logged and skipped.
            /// </summary>
            public virtual void pushFile(int pageType, string pattern, string name, bool divideSamplerMask)
            {
                Logger logger = outerInstance.Logger;
                try
                {
                    StringMatcher stringMatcher = new StringMatcher(pattern);
                    IList<string> sections = stringMatcher.matches(name, true, true);
                    if (sections == null)
                    {
                        logger.error(string.Format("FILE \"{0}\" DOES NOT MATCH TRACK MEASURE NAME FORMAT!", name), name);
                        return;
                    }
                    // Section order is key start, key end, sampler mask, page start, page end and
                    // page status.
                    DateTime? keyStartDateTime = getDate(sections[0]); //0
                    DateTime? keyEndDateTime = getDate(sections[1]); //1
                    // The mask section is binary, so "0101" gives 5.
                    int samplerMask = Convert.ToInt32(sections[2],2); //2
                    DateTime? pageStartDateTime = getDate(sections[3]); //3
                    DateTime? pageEndDateTime = getDate(sections[4]); //4
                    // The status section is decimal.
                    int pageStatus = Convert.ToInt32(sections[5]); //5
                    pushPage(pageType, keyStartDateTime, keyEndDateTime, samplerMask, pageStartDateTime, pageEndDateTime, pageStatus, divideSamplerMask, name);
                }
                catch (Exception e)
                {
                    // Any failure, such as a parse error or too few sections, is logged and only
                    // this file is skipped, so the scan continues.
                    logger.exception(e);
                    logger.error(string.Format("FILE \"{0}\" DOES NOT CONTAIN A VALID TRACK MEASURE NAME FORMAT!",name), name);
                }
            }

			/// <summary>
			/// Groups stored keys by their exact sampler-mask value, reusing the current group
			/// while consecutive keys share a mask. intersect looks groups up by single sampler
			/// values, so a page stored with a combined mask is found only under that combined
			/// value.
			/// </summary>
			internal virtual SortedMap<int?, SortedSet<PageFileKey>> createMapIntersection() {
				int previous = 0;
				SortedSet<PageFileKey> container = null;
				SortedMap<int?, SortedSet<PageFileKey>> result = new SortedMap<int?, SortedSet<PageFileKey>>();
				foreach (PageFileKey current in memory) {
					// previous being 0 means no group is chosen yet, so keys with mask 0 trigger a
					// fresh lookup each time.
					if (previous == 0 || previous != current.SamplerMask || container == null) {
						previous = current.SamplerMask;
						container = result[previous];
						if (container == null) {
							container = new OrderSet<PageFileKey>();
							result[previous] = container;
						}
					}
					container.Add(current);
				}
				return result;
			}
            
            /// <summary>
            /// For cyclic input page types, removes measures that have no key or lack a key date;
            /// it changes and returns the same list.
            /// </summary>
            public virtual IList<BinTrackMeasure> excludeUnboundCyclicTrackRequests(IList<BinTrackMeasure> result) {
               if(result != null) if(result.Count > 0)  if(IPageTypeID.isCyclicTrack(outerInstance.input.PageType))  {
                    foreach(BinTrackMeasure measure in new List<BinTrackMeasure>(result)) {
                        BinMeasureKey key = measure.Key;
                        if(key != null) if(key.BeginDateTime != null) if(key.EndDateTime != null) continue;
                        result.Remove(measure);
                    }
                }
                return result;
            }			

			/// <summary>
			/// For each sampler in the input mask, subtracts that sampler's stored pages from the
			/// begin–end range through DifferencePageFileKey, drops unbound cyclic holes, and at
			/// the end merges holes across samplers.
			/// </summary>
			public virtual IList<BinTrackMeasure> intersect(DateTime? beginDateTime, DateTime? endDateTime) {
				BinMeasureKey inputKey = outerInstance.input.Key;
				// A null key or a null mask falls back to the full mask.
				int inputSamplerMask =(inputKey != null && inputKey.SamplerMask != null) ? inputKey.SamplerMask.Value : ISampler.SAMPLER_FULLMASK;
				IList<BinTrackMeasure> result = new List<BinTrackMeasure>();
				SortedMap<int?, SortedSet<PageFileKey>> map = createMapIntersection();
				int[] samplers = ISampler.SAMPLERS;
				foreach(int sampler in samplers) {
				      if((sampler & inputSamplerMask) != 0) {
				          SortedSet<PageFileKey> set = map[sampler];
				          IList<BinTrackMeasure> difference = new DifferencePageFileKey(outerInstance.logger, set, inputKey, outerInstance.input.PageType, outerInstance.input.MeasureType).doDifference(beginDateTime, endDateTime, sampler);
				          if(difference != null && difference.Count > 0)  {
                               excludeUnboundCyclicTrackRequests(difference);
                               ((List<BinTrackMeasure>) result).AddRange(difference);
                          }
                    }
                }
                compressSamplers(result);
                return result;
            }

			/// <summary>
			/// Groups measures that the comparator ranks equal and turns each group of more than
			/// one into a single measure with OR-ed masks through getBinTrackMeasure; single
			/// measures are kept as they are. For example, a group holding masks 1 and 2 becomes
			/// one measure with mask 3.
			/// </summary>
			internal virtual bool compressSamplers(IList<BinTrackMeasure> input) {
				if (input == null || input.Count == 0) {
					return false;
				}
				BinTrackMeasureComparator comparator = new BinTrackMeasureComparator(true, false, true);
				SortedMap<BinTrackMeasure, IList<BinTrackMeasure>> samplerOrganized = new SortedMap<BinTrackMeasure, IList<BinTrackMeasure>>(comparator);
				BinTrackMeasure previous = null;
				IList<BinTrackMeasure> container = null;
				foreach (BinTrackMeasure trackMeasure in input) {
					// A new lookup happens only when the measure differs from the previous one, so
					// runs of equal neighbours share a list.
					if (previous == null || container == null || comparator.Compare(previous, trackMeasure) != 0) {
						previous = trackMeasure;
						container = samplerOrganized[previous];
						if (container == null) {
							container = new List<BinTrackMeasure>();
							samplerOrganized[previous] = container;
						}
					}
					container.Add(trackMeasure);
				}
				bool result = false;
				IList<BinTrackMeasure> samplerCompressed = new List<BinTrackMeasure>();
				foreach (IList<BinTrackMeasure> samplerMeasures in samplerOrganized.Values) {
					if (samplerMeasures.Count > 1) {
						result = true;
						BinTrackMeasure samplerMerged = getBinTrackMeasure(samplerMeasures);
						if (samplerMerged != null) {
							samplerCompressed.Add(samplerMerged);
						}
					} else if (samplerMeasures.Count > 0) {
						((List<BinTrackMeasure>) samplerCompressed).AddRange(samplerMeasures);
					}
					// Group lists and the map are emptied once their contents are copied.
					samplerMeasures.Clear();
				}
				samplerOrganized.Clear();
				// input is replaced only when a merge happened and the count changed, but the
				// result is still true whenever any group had more than one member.
				if (result && input.Count != samplerCompressed.Count) {
					input.Clear();
                    
					((List<BinTrackMeasure>) input).AddRange(samplerCompressed);
					
                    samplerCompressed.Clear();
				}
				return result;
			}
		}
    }
}
