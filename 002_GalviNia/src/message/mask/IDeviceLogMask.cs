/*
 * Converts device log levels between three forms: single-bit int masks, level names, and the
 * patterns and menu numbers of a text log menu. Six levels get bit positions 1 to 6, and every
 * helper checks them in the same order, BOOT, INFO, ERROR, DEBUG, LEAK, TEST. That shared order
 * ties things together: pattern index i in LogParseMatcher maps to level i+1 in getMatchedBitmask
 * and getLogMenuCommandNumber. Callers can match a menu line, turn the index into a bit, OR bits
 * into a mask, then split the mask back apart or render it as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneLor.matcher;
using TorneLor.utility;

namespace GalviNia.message.mask
{
    public sealed class IDeviceLogMask
    {
        public static readonly int LOG_BOOT = BitMask.getIntBit(1);
        public static readonly int LOG_INFO = BitMask.getIntBit(2);
        public static readonly int LOG_ERROR = BitMask.getIntBit(3);
        public static readonly int LOG_DEBUG = BitMask.getIntBit(4);
        public static readonly int LOG_LEAK = BitMask.getIntBit(5);
        public static readonly int LOG_TEST = BitMask.getIntBit(6);
        /// <summary>
        /// Union of all six level bits. This constant has to be extended whenever a level is added,
        /// or the new level will be missing from "all".
        /// </summary>
        public static readonly int LOG_ALL = LOG_BOOT | LOG_INFO | LOG_ERROR | LOG_DEBUG | LOG_LEAK | LOG_TEST;

        /// <summary>
        /// Zero means no level is selected. getLogBitmaskText returns an empty string for it, and
        /// getSingleLogLevelsMask returns null.
        /// </summary>
        public const int LOG_NONE = 0;
        /// <summary>
        /// Builds a new matcher on every read. Each pattern pairs a menu digit with a level name,
        /// in the same order as the bit positions, so the index of the matching pattern is what
        /// getMatchedBitmask expects.
        /// </summary>
        public static ArrayStringMatcher LogParseMatcher
        {
            get { return new ArrayStringMatcher(new string[] {"*1*BOOT*", "*2*INFO*", "*3*ERROR*", "*4*DEBUG*", "*5*LEAK*", "*6*TEST*"}); }
        }

        /// <summary>
        /// Turns a zero-based pattern index from LogParseMatcher into the bit of that level. For
        /// example, index 2 (pattern "*3*ERROR*") gives LOG_ERROR. Any index outside 0 to 5,
        /// including a negative "no match" index, gives 0.
        /// </summary>
        public static int getMatchedBitmask(int matcherIndex)
        {
            int bitmask = 0;
            switch (matcherIndex)
            {
                case 0: bitmask = LOG_BOOT; break;
                case 1: bitmask = LOG_INFO; break;
                case 2: bitmask = LOG_ERROR; break;
                case 3: bitmask = LOG_DEBUG; break;
                case 4: bitmask = LOG_LEAK; break;
                case 5: bitmask = LOG_TEST; break;
            }
            return bitmask;
        }
        
        /// <summary>
        /// Returns the one-based menu number of the first level that passes the check, scanning
        /// from BOOT to TEST. A mask with both INFO and DEBUG gives 2, because INFO comes first. It
        /// returns -1 when no level passes.
        /// </summary>
        public static int getLogMenuCommandNumber(int bitmask)
        {
            int index = -1;
            if (BitMaskUtility.areBitsSet(LOG_BOOT, bitmask)) { index = 1; }
            else if (BitMaskUtility.areBitsSet(LOG_INFO, bitmask)) { index = 2; }
            else if (BitMaskUtility.areBitsSet(LOG_ERROR, bitmask)) { index = 3; }
            else if (BitMaskUtility.areBitsSet(LOG_DEBUG, bitmask)) { index = 4; }
            else if (BitMaskUtility.areBitsSet(LOG_LEAK, bitmask)) { index = 5; }
            else if (BitMaskUtility.areBitsSet(LOG_TEST, bitmask)) { index = 6; }

            return index;
        }
        
        /// <summary>
        /// Lists the level names found in the mask, in fixed order, separated by ", ". For example,
        /// LOG_BOOT | LOG_ERROR gives "BOOT, ERROR", and 0 gives "".
        /// </summary>
        public static string getLogBitmaskText(int bitmask)
        {
            AStringBuilder levels = new AStringBuilder();
            if (BitMaskUtility.areBitsSet(LOG_BOOT, bitmask)) { levels.Append("BOOT").Append(", "); }
            if (BitMaskUtility.areBitsSet(LOG_INFO, bitmask)) { levels.Append("INFO").Append(", "); }
            if (BitMaskUtility.areBitsSet(LOG_ERROR, bitmask)) { levels.Append("ERROR").Append(", "); }
            if (BitMaskUtility.areBitsSet(LOG_DEBUG, bitmask)) { levels.Append("DEBUG").Append(", "); }
            if (BitMaskUtility.areBitsSet(LOG_LEAK, bitmask)) { levels.Append("LEAK").Append(", "); }
            if (BitMaskUtility.areBitsSet(LOG_TEST, bitmask)) { levels.Append("TEST").Append(", "); }
            // Every name is followed by ", ", so when the text is not empty it always ends with
            // that separator. The length argument here always works out to 2, so only those last
            // two characters are dropped.
            if (levels.Length >0) {levels.Remove(levels.Length - 2, levels.Length - (levels.Length - 2));}

            return levels.ToString();
        }

        /// <summary>
        /// Splits a combined mask into an array of single-level masks, one element for each level
        /// that passes the check, in BOOT-to-TEST order.
        /// </summary>
        public static int?[] getSingleLogLevelsMask(int fullmask)
        {
            List<int?> temp=new List<int?>();
            if (BitMaskUtility.areBitsSet(LOG_BOOT, fullmask))
            {
                temp.Add(LOG_BOOT);
            }
            if (BitMaskUtility.areBitsSet(LOG_INFO, fullmask))
            {
                temp.Add(LOG_INFO);
            }
            if (BitMaskUtility.areBitsSet(LOG_ERROR, fullmask))
            {
                temp.Add(LOG_ERROR);
            }
            if (BitMaskUtility.areBitsSet(LOG_DEBUG, fullmask))
            {
                temp.Add(LOG_DEBUG);
            }
            if (BitMaskUtility.areBitsSet(LOG_LEAK, fullmask))
            {
                temp.Add(LOG_LEAK);
            }
            if (BitMaskUtility.areBitsSet(LOG_TEST, fullmask))
            {
                temp.Add(LOG_TEST);
            }

            // The result is null, not an empty array, when no level matched, so callers must check
            // for null before indexing.
            int?[] levels = null;
            if (temp.Count > 0)
            {
                levels=new int?[temp.Count];
                levels = temp.ToArray();
            }
            return levels;
        }

        /// <summary>
        /// Builds a mask from level names by ORing the bit of each recognised name. The names are
        /// compared with the current culture and ignoring case, so "boot" and "Boot" both count.
        /// </summary>
        public static int getLogLevelBitmask(params string[] levels)
        {
            int bitmask = 0;
            // A null or empty argument list gives 0, the same as LOG_NONE.
            if (levels==null || levels.Length==0)
            {
                return bitmask;
            }

            for (int i = 0; i < levels.Length; i++)
            {
                // Null entries and unrecognised names are skipped without error, and repeated
                // names set the same bit again. For example, ("info", null, "x", "INFO", "test")
                // gives LOG_INFO | LOG_TEST.
                if (levels[i] != null)
                {
                    if (levels[i].Equals("BOOT", StringComparison.CurrentCultureIgnoreCase))
                    {
                        bitmask|=LOG_BOOT;
                    }
                    else if (levels[i].Equals("INFO", StringComparison.CurrentCultureIgnoreCase))
                    {
                        bitmask |= LOG_INFO;
                    }
                    else if (levels[i].Equals("ERROR", StringComparison.CurrentCultureIgnoreCase))
                    {
                        bitmask |= LOG_ERROR;
                    }
                    else if (levels[i].Equals("DEBUG", StringComparison.CurrentCultureIgnoreCase))
                    {
                        bitmask |= LOG_DEBUG;
                    }
                    else if (levels[i].Equals("LEAK", StringComparison.CurrentCultureIgnoreCase))
                    {
                        bitmask |= LOG_LEAK;
                    }
                    else if (levels[i].Equals("TEST", StringComparison.CurrentCultureIgnoreCase))
                    {
                        bitmask |= LOG_TEST;
                    }
                }
            }

            return bitmask;
        }
    }
}
