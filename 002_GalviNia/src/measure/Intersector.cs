/*
 * Base class for finding the uncovered stretches of a compare range, given a sorted set of timed
 * entries. Subclasses supply the compare range, how to read an entry's begin and end, how to build
 * an entry for a gap and where to push it. The base owns the input set, which is filled through
 * the constructor and addAll. execute then emits the leading gap, the trailing gap and, when there
 * are two or more entries, the gaps between neighbours. IntersectionCorrection chooses which of
 * the two neighbour passes runs. Neighbours are taken in the set's own order.
 */
using System;
using System.Collections.Generic;
using TorneLor.utility;
using GalviNia.logger;

namespace GalviNia.measure
{

    public abstract class Intersector<T>
    {
        /// <summary>
        /// The set is stored as given, so entries added by addAll also appear in the caller's set.
        /// </summary>
        private readonly SortedSet<T> input;
        private readonly Logger logger;
        public Intersector(SortedSet<T> input, Logger logger)
        {
            this.input = input;
            this.logger = logger;
        }
        protected internal abstract DateTime? CompareBeginDateTime { get; }
        protected internal abstract DateTime? CompareEndDateTime { get; }
        protected internal abstract string RequestAsText { get; }
        protected internal abstract DateTime? getBeginDateTime(T entry);
        protected internal abstract DateTime? getEndDateTime(T entry);
        protected internal abstract T getEntry(DateTime? beginDateTime, DateTime? endDateTime, T previous, T current);
        protected internal abstract void pushEntry(T entry);
        protected internal abstract string getElementAsText(T entry);

        protected internal abstract T getCorrectEntry(DateTime beginDateTime, DateTime endDateTime, T current);
        protected internal abstract bool IntersectionCorrection { get; }


        /// <summary>
        /// Reads the span through the subclass's getBeginDateTime and getEndDateTime, so in
        /// IntersectPageFileKey the page mode changes which dates are tested.
        /// </summary>
        public virtual bool isBetween(T entry)
        {
            DateTime? bd = getBeginDateTime(entry);
            DateTime? ed = getEndDateTime(entry);
            return isBetween(bd, ed);
        }

        /// <summary>
        /// Passes the compare range first and the tested span second to CompareUtility.isBetween;
        /// both neighbour passes use this to decide whether a gap is pushed.
        /// </summary>
        public virtual bool isBetween(DateTime? dt1, DateTime? dt2)
        {

            DateTime? beginCompareDateTime = CompareBeginDateTime;
            DateTime? endCompareDateTime = CompareEndDateTime;

            return CompareUtility.isBetween(beginCompareDateTime, endCompareDateTime, dt1, dt2);
        }

        /// <summary>
        /// A null or empty collection does nothing; entries that are equal under the set's comparer
        /// are kept only once, because SortedSet.Add ignores duplicates.
        /// </summary>
        public virtual void addAll(ICollection<T> collection)
        {
            if (collection == null || collection.Count == 0)
            {
                return;
            }
            foreach (T entry in collection)
            {
                input.Add(entry);
            }
        }
        /// <summary>
        /// Order of output: the gap before the first entry, then the gap after the last entry, then
        /// the gaps between neighbours. With an empty input the whole compare range is one gap, open
        /// where a compare date is null.
        /// </summary>
        public virtual void execute()
        {
            DateTime? beginCompareDateTime = null;
            DateTime? endCompareDateTime = null;

            // With an empty input, one entry spans the compare range and no neighbour pass runs;
            // getEntry receives no neighbours, so the subclass decides what that entry holds.
            if (input.Count == 0)
            {
                beginCompareDateTime = CompareBeginDateTime;
                endCompareDateTime = CompareEndDateTime;

                logger.dummy($"FULLY-INTERSECT BETWEEN {beginCompareDateTime} AND {endCompareDateTime} AS SORTEDSET", beginCompareDateTime, endCompareDateTime);
                T fullIntersectEntry = getEntry(beginCompareDateTime, endCompareDateTime, default(T), default(T));
                pushEntry(fullIntersectEntry);
                return;
            }


            // Min and Max are the first and last entries by the set's comparer.
            T firstEntry = input.Min;
            beginCompareDateTime = CompareBeginDateTime;
            DateTime? firstEntryBeginDateTime = getBeginDateTime(firstEntry);

            // A leading gap is pushed when the first entry starts after the compare begin. When
            // there is no compare begin but the entry has a begin date, the gap has no begin.
            if (beginCompareDateTime != null || firstEntryBeginDateTime != null)
            {
                // Example: a compare begin of 10:00 and a first entry beginning at 10:20 give a
                // gap 10:00-10:20; a first entry beginning at or before 10:00 gives no gap.
                if (((beginCompareDateTime != null) && (firstEntryBeginDateTime != null) && (firstEntryBeginDateTime.Value > beginCompareDateTime.Value)) || (beginCompareDateTime == null && firstEntryBeginDateTime != null))
                {
                    logger.dummy($"INTERSECT BETWEEN {beginCompareDateTime} AND {firstEntryBeginDateTime} BEFORE FIRST ELEMENT", beginCompareDateTime, firstEntryBeginDateTime);
                    T intersectEntry = getEntry(beginCompareDateTime, firstEntryBeginDateTime, default(T), default(T));
                    pushEntry(intersectEntry);
                }
            }





            // Example: compare range 10:00-12:00 and a last entry ending at 11:30 give a trailing
            // gap 11:30-12:00. As with the leading gap, a null compare end with a non-null entry
            // end gives a gap with no end.
            T lastEntry = input.Max;
            endCompareDateTime = CompareEndDateTime;
            DateTime? lastEntryEndDateTime = getEndDateTime(lastEntry);


            if (endCompareDateTime != null || lastEntryEndDateTime != null)
            {

                if (((endCompareDateTime != null) && (lastEntryEndDateTime != null) && (lastEntryEndDateTime.Value < endCompareDateTime.Value)) || (endCompareDateTime == null && lastEntryEndDateTime != null))
                {
                    logger.dummy($"INTERSECT BETWEEN {endCompareDateTime} AND {lastEntryEndDateTime} AFTER FIRST ELEMENT", lastEntryEndDateTime, endCompareDateTime);
                    T f = getEntry(lastEntryEndDateTime, endCompareDateTime, default(T), default(T));
                    pushEntry(f);
                }
            }

            // A single entry has only a leading and a trailing gap, so the neighbour passes run
            // only from two entries on.
            if (input.Count > 1)
            {
                if (IntersectionCorrection)
                {
                    // Only one of the two neighbour passes runs, and execute returns right after
                    // it.
                    doIntersectionCorrection();
                    return;
                }
                doSimpleCorrection();
            }
        }

        /// <summary>
        /// Walks neighbours over a List copy of the input. A gap is pushed where the previous end
        /// is strictly before the current begin and isBetween accepts it. Null inner dates are
        /// logged and make the method return true.
        /// </summary>
        private bool doIntersectionCorrection()
        {
            bool error = false;
            IEnumerator<T> expIterator = (new List<T>(input)).GetEnumerator();
            expIterator.MoveNext();

            T previousEntry = expIterator.Current;
            while (expIterator.MoveNext())
            {
                T currentEntry = expIterator.Current;

                DateTime? previousPbeginDate = getBeginDateTime(previousEntry);
                DateTime? pEndDate = getEndDateTime(previousEntry);

                DateTime? cBeginDate = getBeginDateTime(currentEntry);
                DateTime? cEndDate = getEndDateTime(currentEntry);

                // A null date skips the gap check for this pair only, and the walk goes on.
                if (pEndDate == null || cBeginDate == null)
                {
                    logger.error("INTERSECTION ERRORS DUE PREVIOUS END-DATE-TIME OF \"%s\" OR CURRENT BEGIN-DATE-TIME OF \"%s\" ARE NULL, DATE MUST BE != NULL IN INNER ELEMENTS!", previousEntry, currentEntry);
                    error = true;
                }
                else
                {
                    if (pEndDate.Value < cBeginDate.Value)
                    {
                        if (isBetween(pEndDate, cBeginDate))
                        {
                            T intersectEntry = getEntry(pEndDate.Value, cBeginDate.Value, previousEntry, currentEntry);
                            pushEntry(intersectEntry);
                        }
                    }
                }

                // check chunk self contained

                if (previousPbeginDate != null && pEndDate != null && cBeginDate != null && cEndDate != null)
                {
                    // can be fully contained 
                    if ((cBeginDate.Value.Ticks >= previousPbeginDate.Value.Ticks) && (cEndDate.Value.Ticks <= pEndDate.Value.Ticks))
                    {
                        logger.error($"VERY VERY STRANGE! CURRENT {currentEntry} FIT IN PREVIOUS {previousEntry}", currentEntry, previousEntry);
                        // Skipping the advance keeps the enclosing entry as previous, so the next
                        // gap is measured from its end. Example: previous 10:00-12:00, nested
                        // 10:30-11:00 and next 12:30-13:00 give a gap of 12:00-12:30, not
                        // 11:00-12:30.
                        continue;
                    }
                }
                previousEntry = currentEntry;
            }
            return error;
        }
        /// <summary>
        /// Same walk as doIntersectionCorrection, but over the input set itself and without the
        /// nested check, so previous advances on every step. It also flags an overlap, where the
        /// previous end falls after the current begin; an end equal to the next begin is contiguous
        /// and gives no gap.
        /// </summary>
        private bool doSimpleCorrection()
        {
            bool error = false;

            IEnumerator<T> expIterator = input.GetEnumerator();
            expIterator.MoveNext();

            T previousEntry = expIterator.Current;
            while (expIterator.MoveNext())
            {
                T currentEntry = expIterator.Current;

                DateTime? pEndDate = getEndDateTime(previousEntry);
                DateTime? cBeginDate = getBeginDateTime(currentEntry);

                if (pEndDate == null || cBeginDate == null)
                {
                    logger.error("INTERSECTION ERRORS DUE PREVIOUS DATE OF \"%s\" AND CURRENT ARE OF \"%s\" NULL, DATE MUST BE != NULL IN INNER ELEMENTS!", previousEntry, currentEntry);
                    error = true;
                }
                else
                {
                    if (pEndDate.Value < cBeginDate.Value)
                    {
                        if (isBetween(pEndDate, cBeginDate))
                        {
                            logger.dummy($"INTERSECT BETWEEN {pEndDate} AND {cBeginDate} BEFORE ELEMENT", pEndDate, cBeginDate);
                            T intersectEntry = getEntry(pEndDate.Value, cBeginDate.Value, previousEntry, currentEntry);
                            pushEntry(intersectEntry);
                        }
                        else
                        {
                            // A gap that isBetween rejects is only logged, not pushed.
                            logger.dummy($"INTERSECT BETWEEN {pEndDate} AND {cBeginDate} BEFORE ELEMENT OUT OF THE COMPARE RANGE!", pEndDate, cBeginDate);
                        }
                    }
                    else
                    {
                        if (!pEndDate.Equals(cBeginDate))
                        {
                            logger.error($"INTERSECTION ERRORS DUE PREVIOUS ENDDATE {pEndDate} INTERSECT " + $"CURRENT STARTDATE {cBeginDate}, POSSIBLE DEVICE CLOCK UPDATE?", pEndDate, cBeginDate);
                            error = true;
                        }
                    }
                }
                previousEntry = currentEntry;
            }
            return error;
        }
    }

}
