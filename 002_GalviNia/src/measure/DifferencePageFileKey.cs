/*
 * Works out which track-measure ranges a request still lacks, given the page file keys already
 * present. doDifference groups the existing keys by their key dates. It then builds a comparison
 * set for each group, or for HOLE pages for the group without key dates, using getSetKeys when key
 * dates are absent. intersect passes each set to IntersectPageFileKey and turns every difference
 * key into a BinTrackMeasure. For HOLE pages with a full range, the results are then removed or
 * clipped to that range.
 */
using TorneLor.utility;
using GalviNia.io;
using GalviNia.logger;
using GalviNia.message.bin;
using GalviNia.utility;
using System;
using System.Collections.Generic;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.measure
{

    public class DifferencePageFileKey
    {
        /// <summary>
        /// Existing page file keys; when null or empty, doDifference returns the whole requested
        /// range as a single measure.
        /// </summary>
        private readonly SortedSet<PageFileKey> input;
        private readonly Logger logger;
        private readonly int measureType;
        /// <summary>
        /// Supplies the key begin and end dates passed to intersect and stamped on measures built
        /// from a caller range.
        /// </summary>
        private readonly BinMeasureKey request;

        /// <summary>
        /// pageType and measureType are copied into every BinTrackMeasure produced; pageType also
        /// chooses between the HOLE and non-HOLE paths.
        /// </summary>
        private readonly int pageType;

        public DifferencePageFileKey(Logger logger, SortedSet<PageFileKey> input, BinMeasureKey request, int pageType, int measureType)
        {
            this.input = input;
            this.logger = logger;
            this.request = request;
          
            this.pageType = pageType;
            this.measureType = measureType;
        }

        /// <summary>
        /// Builds a measure for a caller range, tagged with the request's key dates.
        /// </summary>
        private BinTrackMeasure newBinTrackMeasure(DateTime? beginDateTime, DateTime? endDateTime, int sampler)
        {
            return new BinTrackMeasure(request.BeginDateTime, request.EndDateTime, sampler, pageType, measureType,
              beginDateTime, endDateTime);
        }

        /// <summary>
        /// Builds a measure from a difference key, keeping that key's own key and page dates.
        /// </summary>
        private BinTrackMeasure newBinTrackMeasure(PageFileKey key, int sampler)
        {
            return new BinTrackMeasure(key.KeyStartDateTime, key.KeyEndDateTime, sampler, pageType, measureType,
              key.PageStartDateTime, key.PageEndDateTime);
        }

        public virtual IList<BinTrackMeasure> doDifference(DateTime? beginDateTime, DateTime? endDateTime, int sampler)
        {
            IList<BinTrackMeasure> ret = new List<BinTrackMeasure>();
            if (input == null || input.Count == 0)
            {
                BinTrackMeasure item = newBinTrackMeasure(beginDateTime, endDateTime, sampler);
                ret.Add(item);
                return ret;
            }

            // Keys with equal key start and end dates share one group, whose members are ordered
            // by page dates; a group is created when the lookup yields null.
            SortedMap<PageFileKey, SortedSet<PageFileKey>> map =
              new SortedMap<PageFileKey, SortedSet<PageFileKey>>(KEY_COMPARATOR);
            SortedSet<PageFileKey> set = null;

            foreach (PageFileKey itemInput in input)
            {
                set = map[itemInput];
                if (set == null)
                {
                    set = new OrderSet<PageFileKey>(PAGE_COMPARATOR);
                    map[itemInput] = set;
                }
                set.Add(itemInput);
            }
            bool missing = false;
            // Default-ordered list of the group representatives. Both branches below iterate over
            // it, and it is passed to getSetKeys as the pool of fully keyed entries.
            SortedSet<PageFileKey> list0 = new SortedSet<PageFileKey>();
            foreach (KeyValuePair<PageFileKey, SortedSet<PageFileKey>> item in map)
            {
                list0.Add(item.Key);
            }

            // Non-HOLE pages: each group is intersected separately. A group lacking key dates is
            // compared by key dates against the set getSetKeys builds from its pages and every
            // fully keyed group, and it sets missing. A keyed group is compared by page dates, and
            // when the caller range is incomplete, the group's own key range is used instead.
            if (pageType != (int)PageType.HOLE)
            {
                foreach (PageFileKey itemMap in list0)
                {
                    set = map[itemMap];
                    DifferenceComparator comparator = PAGE_COMPARATOR;
                    DateTime? itemBeginDateTime = beginDateTime;
                    DateTime? itemEndDateTime = endDateTime;

                    if (itemMap.KeyStartDateTime == null || itemMap.KeyEndDateTime == null)
                    {
                        comparator = KEY_COMPARATOR;
                        set = getSetKeys(set, list0, sampler);
                        missing = true;
                    }
                    else
                    {
                        if (itemBeginDateTime == null || itemEndDateTime == null)
                        {
                            itemBeginDateTime = itemMap.KeyStartDateTime;
                            itemEndDateTime = itemMap.KeyEndDateTime;
                        }
                        comparator = PAGE_COMPARATOR;
                    }
                    intersect(itemBeginDateTime, itemEndDateTime, sampler, set, ret, comparator);
                }
            }

            SortedSet<PageFileKey> choice = null;
            // Chooses the group whose key start and end are both null; choice stays null when no
            // such group exists, and getSetKeys accepts null.
            if (pageType == (int)PageType.HOLE)
            {
                foreach (PageFileKey item in list0)
                {
                    if (item.KeyStartDateTime == null)
                    {
                        if (item.KeyEndDateTime == null)
                        {
                            choice = map[item];
                            break;
                        }
                    }
                }
            }
            // missing is only set in the non-HOLE loop, so for HOLE pages this branch always runs.
            if (!missing && pageType == (int)PageType.HOLE)
            {
                set = getSetKeys(choice, list0, sampler);
                intersect(beginDateTime, endDateTime, sampler, set, ret, KEY_COMPARATOR);
            }

            // Clips HOLE results to the caller range. Example with range 10:00-12:00: 12:10-13:00
            // is removed, and 11:00-12:30 becomes 11:00-12:00. 09:30-12:30 first gets end 12:00
            // and then begin 10:00, and 09:00-11:00 becomes 10:00-11:00. Results with a null begin
            // or end are kept unchanged.
            if (pageType == (int)PageType.HOLE &&
                beginDateTime != null && endDateTime != null)
            {
                if (ret != null && ret.Count > 0)
                {
                    // Iterates over a copy because entries are removed from ret inside the loop.
                    foreach (BinTrackMeasure itemBinTrackMeasure in new List<BinTrackMeasure>(ret))
                    {
                        if (itemBinTrackMeasure != null)
                        {
                            if (itemBinTrackMeasure.BeginDateTime != null)
                            {
                                if (itemBinTrackMeasure.EndDateTime != null)
                                {
                                    if (itemBinTrackMeasure.EndDateTime.Value.CompareTo(
                                      beginDateTime.Value) < 0 ||
                                      itemBinTrackMeasure.BeginDateTime.Value.CompareTo(endDateTime.Value) > 0)
                                    {
                                        logger.info(string.Format("HOLE KEY=({0}) PAGE=({1}, {2}) ", itemBinTrackMeasure.Key,
                                          itemBinTrackMeasure.BeginDateTime, itemBinTrackMeasure.EndDateTime)
                                          + string.Format(" REMOVED DUE OUT OF RANGE ({0}, {1})..", beginDateTime, endDateTime),
                                          itemBinTrackMeasure.Key,
                                          itemBinTrackMeasure.BeginDateTime,
                                          itemBinTrackMeasure.EndDateTime,
                                          beginDateTime,
                                          endDateTime);
                                        ret.Remove(itemBinTrackMeasure);
                                    }
                                    else
                                    {
                                        if (itemBinTrackMeasure.BeginDateTime.Value.CompareTo(beginDateTime.Value) >= 0)
                                        {
                                            if (itemBinTrackMeasure.EndDateTime.Value.CompareTo(endDateTime.Value) > 0)
                                            {
                                                logger.info(string.Format("HOLE KEY=({0}) PAGE=({1}, {2}) ", itemBinTrackMeasure.Key,
                                                  itemBinTrackMeasure.BeginDateTime, itemBinTrackMeasure.EndDateTime)
                                                  + string.Format(" RIGHT ADJUSTED DUE OUT OF RANGE ({0}, {1})..", beginDateTime, endDateTime),
                                                  itemBinTrackMeasure.Key,
                                                  itemBinTrackMeasure.BeginDateTime,
                                                  itemBinTrackMeasure.EndDateTime,
                                                  beginDateTime, endDateTime);
                                                itemBinTrackMeasure.EndDateTime = endDateTime;
                                                // continue skips the left check, which cannot apply
                                                // because the begin already lies inside the range.
                                                continue;
                                            }
                                        }

                                        // The result spans both ends: its end is cut here and its
                                        // begin is raised by the next check.
                                        if (itemBinTrackMeasure.BeginDateTime.Value.CompareTo(beginDateTime.Value) < 0 &&
                                          itemBinTrackMeasure.EndDateTime.Value.CompareTo(endDateTime.Value) > 0)
                                        {
                                            itemBinTrackMeasure.EndDateTime = endDateTime;
                                        }

                                        if (itemBinTrackMeasure.EndDateTime.Value.CompareTo(endDateTime.Value) <= 0)
                                        {
                                            if (itemBinTrackMeasure.BeginDateTime.Value.CompareTo(beginDateTime.Value) < 0)
                                            {
                                                logger.info(string.Format("HOLE KEY=({0}) PAGE=({1}, {2}) ", itemBinTrackMeasure.Key,
                                                  itemBinTrackMeasure.BeginDateTime, itemBinTrackMeasure.EndDateTime)
                                                  + string.Format("LEFT ADJUSTED DUE OUT OF RANGE ({0}, {1})..", beginDateTime, endDateTime),
                                                  itemBinTrackMeasure.Key,
                                                  itemBinTrackMeasure.BeginDateTime,
                                                  itemBinTrackMeasure.EndDateTime,
                                                  beginDateTime, endDateTime);
                                                itemBinTrackMeasure.BeginDateTime = beginDateTime;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds a comparison set ordered by key dates. Each entry of missingValues that lacks key
        /// dates becomes a synthetic JIT key whose key and page dates both equal the entry's page
        /// dates. Entries carrying both key dates are logged and skipped.
        /// </summary>
        private SortedSet<PageFileKey> getSetKeys(SortedSet<PageFileKey> missingValues,
          ISet<PageFileKey> keys, int sampler)
        {
            SortedSet<PageFileKey> ret = new OrderSet<PageFileKey>(KEY_COMPARATOR);

            SortedSet<PageFileKey> noKeys = new OrderSet<PageFileKey>(PAGE_COMPARATOR);
            if (missingValues != null && missingValues.Count > 0)
            {
                foreach (PageFileKey key in missingValues)
                {
                    if (key.KeyStartDateTime != null && key.KeyEndDateTime != null)
                    {
                        logger.error(string.Format("FOUND PAGE FILE KEY HAVING KEY ({0}), IT'S IMPOSSIBLE!", key), key);
                        continue;
                    }
                    DateTime? beginDateTime = key.PageStartDateTime;
                    DateTime? endDateTime = key.PageEndDateTime;
                    // Entries missing a page date collect in noKeys, ordered by page dates; fully
                    // dated ones go straight into the result.
                    if (beginDateTime == null || endDateTime == null)
                    {
                        PageFileKey newKey = new PageFileKey(beginDateTime, endDateTime, sampler, beginDateTime, endDateTime,
                          (int)PageType.JIT, "KEY NULL-START COMPARE");
                        noKeys.Add(newKey);
                    }
                    else
                    {
                        PageFileKey newKey = new PageFileKey(beginDateTime, endDateTime, sampler, beginDateTime, endDateTime,
                          (int)PageType.JIT, "KEY COMPARE");
                        ret.Add(newKey);
                    }
                }
            }
            //il minimo e il massimo dei buchi diventano una richiesta di download
            if (noKeys.Count > 0)
            {
                PageFileKey key = null;
                key = noKeys.Min;
                ret.Add(key);
                // With a single entry in noKeys, Min and Max are the same, so it is added once.
                if (noKeys.Count > 1)
                {
                    key = noKeys.Max;
                    ret.Add(key);
                }
            }

            // Every key that has both key dates is added, so those ranges count as already present
            // in the comparison.
            if (keys != null && keys.Count > 0)
            {
                foreach (PageFileKey key in keys)
                {
                    if (key.KeyStartDateTime != null && key.KeyEndDateTime != null)
                    {
                        ret.Add(key);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Logs the request, the range and each key as rendered by the comparator's getPageAsText;
        /// a null or empty list is logged as [].
        /// </summary>
        private void dumpPages(DateTime beginDateTime, DateTime endDateTime,
          ICollection<PageFileKey> list, DifferenceComparator formatter)
        {
            logger.info(string.Format("DUMPING PAGES BETWEEN ({0}, {1}) KEY=({2})..", beginDateTime, endDateTime, request), beginDateTime, endDateTime, request);
            if (list == null || list.Count == 0)
            {
                logger.info("[]");
            }
            else
            {
                foreach (PageFileKey key in list)
                {
                    String text = formatter.getPageAsText(key);
                    logger.info(string.Format("{0}", text), text);
                }
            }
            logger.debug("");
        }

        /// <summary>
        /// Passes the set to IntersectPageFileKey with the request's key range, the comparison
        /// range and whether the comparator works on page dates. Each key in the resulting
        /// Difference becomes a BinTrackMeasure appended to output. Always returns true.
        /// </summary>
        private bool intersect(DateTime? beginDateTime, DateTime? endDateTime, int sampler,
          SortedSet<PageFileKey> input, IList<BinTrackMeasure> output, DifferenceComparator formatter)
        {
            bool ret = true;
            DateTime? keyBeginDateTime = request.BeginDateTime;
            DateTime? keyEndDateTime = request.EndDateTime;

            IntersectPageFileKey intersectPageFileKey =
              new IntersectPageFileKey(keyBeginDateTime, keyEndDateTime, beginDateTime, endDateTime, sampler, input, logger,
              formatter.hasPageCompare());

            intersectPageFileKey.execute();
            SortedSet<PageFileKey> list = intersectPageFileKey.Difference;
            if (list != null && list.Count > 0)
            {
                foreach (PageFileKey key in list)
                {
                    BinTrackMeasure item = newBinTrackMeasure(key, sampler);
                    output.Add(item);
                }
            }
            return ret;
        }

        /// <summary>
        /// Shared stateless comparators: KEY orders and matches by key dates, PAGE by page dates.
        /// </summary>
        private static readonly DifferenceComparator KEY_COMPARATOR = new KeyDateComparator();
        private static readonly DifferenceComparator PAGE_COMPARATOR = new PageDateComparator();

        private class KeyDateComparator : DifferenceComparator
        {
            public override int compare(PageFileKey o1, PageFileKey o2)
            {
                // Seeds the comparison with 0 and chains the start dates, then the end dates,
                // through CompareUtility.compare.
                return CompareUtility.compare(CompareUtility.compare(0, o1.KeyStartDateTime, o2.KeyStartDateTime), o1.KeyEndDateTime, o2.KeyEndDateTime);
            }

            public override String getPageAsText(PageFileKey key)
            {
                return StringUtility.format(
                  "KEY (%s, %s) %s", key.KeyStartDateTime, key.KeyEndDateTime,
                  SamplerUtility.toBinary(key.SamplerMask));
            }

            /// <summary>
            /// false tells IntersectPageFileKey to compare on key dates rather than page dates.
            /// </summary>
            public override bool hasPageCompare()
            {
                return false;
            }
        }

        private class PageDateComparator : DifferenceComparator
        {
            public override int compare(PageFileKey o1, PageFileKey o2)
            {
                // Same chaining as the key comparator, applied to page start and end dates.
                return CompareUtility.compare(
                    CompareUtility.compare(
                    0, o1.PageStartDateTime, o2.PageStartDateTime), o1.PageEndDateTime, o2.PageEndDateTime);
            }

            public override String getPageAsText(PageFileKey key)
            {
                return StringUtility.format(
                  "PAGE (%s, %s) OF KEY (%s, %s) %s", key.PageStartDateTime, key.PageEndDateTime,
                  key.KeyStartDateTime, key.KeyEndDateTime, SamplerUtility.toBinary(key.SamplerMask));
            }

            public override bool hasPageCompare()
            {
                return true;
            }
        }

        /// <summary>
        /// Bridges the lower-case compare to IComparer&lt;PageFileKey&gt;.Compare so instances can
        /// order SortedSet and SortedMap entries. It also carries the text format used by dumpPages
        /// and the compare mode used by intersect.
        /// </summary>
        private abstract class DifferenceComparator : IComparer<PageFileKey>
        {
            public abstract int compare(PageFileKey o1, PageFileKey o2);

            public abstract String getPageAsText(PageFileKey key);

            public int Compare(PageFileKey x, PageFileKey y)
            {
                return compare(x, y);
            }

            public abstract bool hasPageCompare();
        }
    }

}
