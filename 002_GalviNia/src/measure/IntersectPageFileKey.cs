/*
 * Finds the time gaps in a sorted set of page file keys and collects each gap as a new
 * PageFileKey. The base Intersector walks the set handed in at construction and asks this class
 * for each entry's begin and end. These come from key dates or, in page mode, from page dates. For
 * each gap the base calls getEntry to build the gap entry and then pushEntry, which adds it to the
 * Difference set that callers read afterwards. Because IntersectionCorrection is true, the base
 * uses its neighbour pass that also skips entries nested inside the previous one.
 */
using System;
using System.Collections.Generic;
using TorneLor.utility;
using GalviNia.logger;
using GalviNia.utility;
using StringUtility = GalviNia.utility.StringUtility;

namespace GalviNia.measure
{


    public class IntersectPageFileKey : Intersector<PageFileKey>
    {
        /// <summary>
        /// Compare range reported to the base through CompareBeginDateTime and CompareEndDateTime;
        /// gaps between neighbours are pushed only when CompareUtility.isBetween accepts them
        /// against it.
        /// </summary>
        private readonly DateTime? beginDateTime;
        /// <summary>
        /// Key range given to gap entries that have no neighbouring entry, such as the leading,
        /// trailing and whole-range gaps; it is used only when both of its dates are set.
        /// </summary>
        private readonly DateTime? keyBeginDateTime;
        /// <summary>
        /// Receives every gap entry built during execute; it is a different set from the one whose
        /// entries are scanned.
        /// </summary>
        private readonly SortedSet<PageFileKey> difference;
        private readonly DateTime? endDateTime;
        private readonly DateTime? keyEndDateTime;
        /// <summary>
        /// When true, begins and ends are read from page dates instead of key dates.
        /// </summary>
        private readonly bool pagemode;
        /// <summary>
        /// Written into every gap entry and shown in binary form in RequestAsText.
        /// </summary>
        private readonly int sampler;

        /// <summary>
        /// The set passed as output is handed to the base as its input, so its entries are the ones
        /// whose gaps are found, while the gaps themselves go to Difference.
        /// </summary>
        public IntersectPageFileKey(DateTime? keyBeginDateTime, DateTime? keyEndDateTime, DateTime? beginDateTime, DateTime? endDateTime, int sampler, SortedSet<PageFileKey> output, Logger logger, bool pagemode) : base(output, logger)
        {
            this.keyBeginDateTime = keyBeginDateTime;
            this.keyEndDateTime = keyEndDateTime;
            this.beginDateTime = beginDateTime;
            this.endDateTime = endDateTime;
            this.sampler = sampler;
            this.pagemode = pagemode;
            difference = new OrderSet<PageFileKey>();
        }


        protected internal override DateTime? CompareBeginDateTime
        {
            get
            {
                return beginDateTime;
            }
        }

        protected internal override DateTime? CompareEndDateTime
        {
            get
            {
                return endDateTime;
            }
        }

        public virtual SortedSet<PageFileKey> Difference
        {
            get
            {
                return difference;
            }
        }

        protected internal override string RequestAsText
        {
            get
            {
                return StringUtility.format("PAGE FILE KEY (%s, %s) %s", beginDateTime, endDateTime, GalviNia.utility.SamplerUtility.toBinary((sampler)));
            }
        }
        protected internal override bool IntersectionCorrection
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Example: an entry keyed 08:00-09:00 whose page spans 08:15-08:30 begins at 08:00 when
        /// pagemode is false and at 08:15 when it is true.
        /// </summary>
        protected internal override DateTime? getBeginDateTime(PageFileKey entry)
        {
            DateTime? keyBegin = entry.KeyStartDateTime;
            if (pagemode)
            {
                keyBegin = entry.PageStartDateTime;
            }
            return keyBegin;
        }

        protected internal override DateTime? getEndDateTime(PageFileKey entry)
        {
            DateTime? keyEnd = entry.KeyEndDateTime;
            if (pagemode)
            {
                keyEnd = entry.PageEndDateTime;
            }
            return keyEnd;
        }

        /// <summary>
        /// Builds the gap entry from whichever neighbours exist: both (a gap between neighbours),
        /// only one, or none (gaps at the edges or over the whole range). The gap's begin and end
        /// are passed on as given; only the key dates depend on the case.
        /// </summary>
        protected internal override PageFileKey getEntry(DateTime? beginDateTime, DateTime? endDateTime, PageFileKey previous, PageFileKey current)
        {
            DateTime? keyBegin = null;
            DateTime? keyEnd = null;
            if ((previous != null) && (current != null))
            {
                // Key dates are copied only when the chained comparison of key start, key end and
                // sampler mask returns 0 and both previous key dates are set; otherwise the gap
                // keeps null key dates. Example: two neighbours both keyed 08:00-09:00 with the
                // same mask give a gap keyed 08:00-09:00.
                if (CompareUtility.compare(CompareUtility.compare(CompareUtility.compare(0, previous.KeyStartDateTime, current.KeyStartDateTime), previous.KeyEndDateTime, current.KeyEndDateTime), previous.SamplerMask, current.SamplerMask) == 0)
                {
                    if (previous.KeyStartDateTime != null)
                    {
                        if (previous.KeyEndDateTime != null)
                        {
                            keyBegin = previous.KeyStartDateTime;
                            keyEnd = previous.KeyEndDateTime;
                        }
                    }
                }
            }
            else if (current != null)
            {
                keyBegin = current.KeyStartDateTime;
                keyEnd = current.KeyEndDateTime;
            }
            else if (previous != null)
            {
                keyBegin = previous.KeyStartDateTime;
                keyEnd = previous.KeyEndDateTime;
            }
            else
            {
                // Reached for gaps with no neighbour, such as the whole range when the input is
                // empty; the constructor key range is used only if both of its dates are set,
                // otherwise neither is.
                if (keyBeginDateTime != null && keyEndDateTime != null)
                {
                    keyBegin = keyBeginDateTime;
                    keyEnd = keyEndDateTime;
                }
                else
                {
                    keyBegin = null;
                    keyEnd = null;
                }
            }

            const string description = "INTERSECT";
            return new PageFileKey(keyBegin, keyEnd, sampler, (beginDateTime), (endDateTime), 2, description); ;
        }

        protected internal override void pushEntry(PageFileKey entry)
        {
            difference.Add(entry);
        }

        protected internal override string getElementAsText(PageFileKey entry)
        {
            string text = null;
            if (entry != null)
            {
                text = entry.ToString();
            }
            return text;
        }

        /// <summary>
        /// Unlike getEntry, this takes the key dates from current in every case, and passes the
        /// given begin and end where getEntry passes the gap's dates.
        /// </summary>
        protected internal override PageFileKey getCorrectEntry(DateTime beginDateTime, DateTime endDateTime, PageFileKey current)
        {
            DateTime? begin = current.KeyStartDateTime;
            DateTime? end = current.KeyEndDateTime;
            const string description = "CORRECT-INTERSECT";
            return new PageFileKey(begin, end, sampler, (beginDateTime), (endDateTime), 2, description);
        }
    }

}
