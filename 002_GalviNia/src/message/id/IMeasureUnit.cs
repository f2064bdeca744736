/*
 * Maps numeric measure-unit codes to and from the text that several named coders use, and sorts
 * the codes into families such as potential, current, voltage, coupon and shunt units. All text
 * lookups share one static map of coders. The static constructor fills that map, and ensureCoder
 * adds to it when an unregistered name is asked for. Parsing text builds a matcher over the names
 * each coder gives to a set of codes, then tries candidate codes in order until one matches.
 * Rendering asks one coder, or the first coder that knows the code, while the int predicates and
 * getLevels work on the codes alone and need no coder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalviNia.utility;
using GalviNia.measure.unit;
using TorneLor.matcher;

namespace GalviNia.message.id
{
    /// <summary>
    /// Every member is static; the int constants at the bottom are the unit codes that all
    /// switches, lists and predicates here test against.
    /// </summary>
    public sealed class IMeasureUnit
    {

        /// <summary>
        /// True for KWH and the three OHM_ codes; every other code, known or not, gives false.
        /// </summary>
        public static bool isNaturalUnit(int unit)
        {
            return (unit == KWH || unit == OHM_DR || unit == OHM_ELE || unit == OHM_TER);
        }

        /// <summary>
        /// Delegates to the coder for that name. A null name uses a fresh default MeasureUnitCoder,
        /// and an unregistered name is added to CODERS as a side effect.
        /// </summary>
        public static bool isDdpPbt(String measureUnit, String coder)
        {
            return ensureCoder(coder).isDdpPbt(measureUnit);
        }

        /// <summary>
        /// Uses the matcher built once in the static constructor, so coders that ensureCoder adds
        /// later do not widen what counts as known. Null text gives false without calling the
        /// matcher.
        /// </summary>
        public static bool isKnownMeasureUnit(String measureUnit)
        {
        
            return (measureUnit != null && KNOWN_MEASURE_UNIT_MATCHER.match(measureUnit, true));
        }

        /// <summary>
        /// The coder is resolved before the null check, so even with a null measureUnit an
        /// unregistered coder name still ends up in CODERS.
        /// </summary>
        public static bool isOldCurrent(String measureUnit, String coder)
        {
         
            MeasureUnitCoder mc = ensureCoder(coder);
            // Compares against the coder's old current name, ignoring case under the current
            // culture.
            return (measureUnit != null && measureUnit.Equals(mc.OldCurrentUnit, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Reads unit.Value, so a null unit throws InvalidOperationException before any coder is
        /// used. With no coder name the text comes from the first registered coder that knows the
        /// code; otherwise it comes from the named coder.
        /// </summary>
        public static String getBigText(
        int? unit, String coder)
        {
            String text = (coder == null) ? getText(unit.Value) : getText(unit.Value, coder);
            // Null text is passed back as is. Otherwise it is upper-cased with the current culture
            // and every dot becomes a dash, so a text such as "e.on" comes back as "E-ON".
            if (text != null)
            {
                text = text.ToUpper();
                text = text.Replace(".", "-");
            }
            return text;
        }

        /// <summary>
        /// The coupon-off codes are DDP_PBT, E_OFF_2 and E_OFF; every other code, including unknown
        /// ones, yields false.
        /// </summary>
        public static bool isCouponOffUnit(int unit)
        {
            bool result = false;
            switch (unit)
            {
                case DDP_PBT:
                case E_OFF_2:
                case E_OFF:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// These four coupon-on codes are the same four that isMilliAmpereUnit,
        /// isMilliAmpereUnitNeeded and isHighPrecision accept.
        /// </summary>
        public static bool isCouponOnUnit(int unit)
        {
            bool result = false;
            switch (unit)
            {
                case I_P:
                case I_ON:
                case I_ON_AC:
                case I_P_AC:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Union of the off and on sets; no code is in both, so the order of the two checks does
        /// not change the result.
        /// </summary>
        public static bool isCouponUnit(int unit)
        {
            return (isCouponOffUnit(unit) || isCouponOnUnit(unit));
        }

        /// <summary>
        /// True for 18 current codes. Compared with isCurrentUnit's 26, it leaves out I_P, I_P_DC,
        /// I_PP_AC, I_ON, I_ON_AC, A_IN_DC, A_IN_AC and I_P_AC.
        /// </summary>
        public static bool isBronzeShuntUnit(int unit)
        {
            bool result = false;
            switch (unit)
            {
                case I:
                case I_R:
                case I_ASA:
                case I_C:
                case I_DC:
                case I_AC:
                case I_R_AC:
                case I_1:
                case I_2:
                case IAL2:
                case IAL:
                case I_DR_AC:
                case I_CX:
                case I_GND_AC:
                case I_GND_DC:
                case IAL3:
                case I_B:
                case I_C1:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Each listed cable accepts exactly one unit as its second shunt. For example,
        /// PRESSURE_CALBEBEX_BALTASAR and TEMPERATURE_CALBEBEX_EXT accept only I_R, so that cable
        /// paired with IAL gives false. A cable not listed gives false for every unit.
        /// </summary>
        public static bool isSecondShuntUnit(int cable, int unit)
        {
            bool result = false;
            switch (cable)
            {
                case IMovement.PRESSURE_CALBEBEX_BALTASAR:
                    result = (unit == I_R);
                    break;
                case IMovement.PRESSURE_CALBEBEX_BERNALDO:
                    result = (unit == IAL);
                    break;
                case IMovement.PRESSURE_CALBEBEX_LAZARO:
                    result = (unit == IAL2);
                    break;
                case IMovement.TEMPERATURE_CALBEBEX_EXT:
                    result = (unit == I_R);
                    break;
                case IMovement.PRESSURE_CALBEBEX_MELCHOR:
                    result = (unit == I_2);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Ignores its argument and returns false for every code.
        /// </summary>
        public static bool isThirdShuntUnit(int unit)
        {
            return false;
        }

        /// <summary>
        /// Builds a fresh matcher holding every coder's names for this single code and tests the
        /// text against it. When no matcher can be built, because CODERS is empty, the text never
        /// matches.
        /// </summary>
        private static bool matchAllCodingText(String text, int unit)
        {
            bool result = false;
            ArrayStringMatcher matcher = getAllCodingMeasureUnitsMatcher(unit);
            if (matcher != null)
            {
                result = (matcher.match(text, true));
            }
            return result;
        }

        /// <summary>
        /// Null, empty or whitespace-only text gives -1. Any other text gives the first code in the
        /// list below whose names match. If none match, the result is DDP_DC, which is passed as
        /// the default rather than as a candidate, so both unmatched text and text naming DDP_DC
        /// come back as 6.
        /// </summary>
        public static int getUnitFromText(String text)
        {
            if (text == null || text.Trim().Length == 0)
            {
                return -1;
            }
            // Candidates are tried left to right and the first match wins. When a name is shared
            // by two codes across coders, the code earlier in this list is returned, so reordering
            // the list changes how such text resolves.
            int result = matchMeasureUnit(text, DDP_DC,
                    DDP_AC, DDP_AC_TE, DDP_DC_TE, DDP_AC_TS,
                    DDP_DC_TS, DDP_AC_SA, DDP_DC_SA, DDP_PBT,
                    DDP_REF, DDP_TU_VIA, I, I_AC, I_DC, I_ASA, I_C, I_P, I_R, V, VOLT, V_AC, V_DC, I_P_DC,
                    I_P_AC, DDP_DC_1, DDP_AC, DDP_AC_1, DDP_DC_2, DDP_AC_2, DDP_DC_3, DDP_AC_3,
                    DDP_DC_4, DDP_AC_4, A_IN_AC, A_IN_DC, V_IN_AC, V_IN_DC,
                    E_AUX_DC, E_AUX_AC, E_OFF, E_OFF_2, I_ON, E_ON_DC, E_ON_AC, IAL2, IAL, MALT, I_DR_AC, I_ON_AC, E_AUX2_DC,
                    E_AUX2_AC, I_CX, DDP_DC_5, DDP_AC_5, DDP_DC_7, DDP_AC_7, DDP_DC_8, DDP_AC_8,
                    DDP_DC_9, DDP_AC_9, DDP_DC_10, DDP_AC_10, DDP_DC_11, DDP_AC_11, DDP_DC_12,
                    DDP_AC_12, DDP_DC_13, DDP_AC_13, DDP_MV_DC, I_B, I_C1, OHM_DR, OHM_ELE, OHM_TER, KWH,
                    PRESSURE_MILLIBAR, PRESSURE_BAR, I_GND_AC, I_GND_DC, V_GND_AC, V_GND_DC, I_PP_AC, IAL3,
                    E_ON_2_AC, E_ON_2_DC, E_ON_3_AC, E_ON_3_DC, I_1, I_2
        );
            return result;
        }

        /// <summary>
        /// Returns defaultvalue when units is null or empty, or when no candidate matches. Each
        /// candidate builds its own matcher over every coder, so the scan costs one matcher build
        /// per code up to the first hit.
        /// </summary>
        private static int matchMeasureUnit(String text, int defaultvalue, params int[] units)
        {
            int result = defaultvalue;
            if (units != null && units.Length > 0)
            {
                foreach (int measureUnit in units)
                {
                    if (matchAllCodingText(text, measureUnit))
                    {
                        result = measureUnit;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a two-element array for the code. A code not named in any case, such as I_R or
        /// MALT, keeps the zeros of the new array. Literals like -3f and 1.5f are exact in binary
        /// and widen to double without change.
        /// </summary>
        public static double[] getLevels(int measureUnit)
        {
            double[] result = new double[2];
            switch (measureUnit)
            {
                case DDP_DC:
                case DDP_DC_1:
                case DDP_DC_3:
                case DDP_DC_TS:
                case E_ON_2_DC:
                case E_ON_3_DC:
                case DDP_DC_SA:
                case DDP_DC_2:
                case DDP_DC_4:
                case E_AUX_DC:
                case E_ON_DC:
                case E_AUX2_DC:
                case DDP_PBT:
                case VOLT:
                case DDP_DC_TE:
                case DDP_DC_5:
                case DDP_DC_7:
                case DDP_DC_8:
                case DDP_DC_9:
                case DDP_DC_10:
                case DDP_DC_11:
                case DDP_DC_12:
                case DDP_DC_13:
                    result[0] = -3f;
                    result[1] = -0.85;
                    break;
                case DDP_AC:
                case DDP_AC_1:
                case DDP_AC_3:
                case DDP_AC_TS:
                case E_ON_2_AC:
                case E_ON_3_AC:
                case DDP_AC_SA:
                case DDP_AC_2:
                case DDP_AC_4:
                case E_AUX_AC:
                case E_ON_AC:
                case E_AUX2_AC:
                case DDP_AC_TE:
                case DDP_AC_5:
                case DDP_AC_7:
                case DDP_AC_8:
                case DDP_AC_9:
                case DDP_AC_10:
                case DDP_AC_11:
                case DDP_AC_12:
                case DDP_AC_13:
                    result[0] = 0;
                    result[1] = 1.5f;
                    break;
                case V:
                case V_DC:
                case V_GND_AC:
                case V_GND_DC:
                    result[0] = 0;
                    result[1] = 48f;
                    break;
                case V_AC:
                    // Replaces the array with a new one of the same length, so the caller still
                    // gets exactly two elements.
                    result = new double[] { 0, 5 };
                    break;
                case I:
                case I_1:
                case I_2:
                case IAL:
                case IAL2:
                case IAL3:
                    result[0] = 0;
                    result[1] = 16f;
                    break;
                case I_DC:
                case I_C:
                case I_C1:
                    result[0] = -2f;
                    result[1] = 0;
                    break;
                case I_AC:
                case I_GND_DC:
                case I_GND_AC:
                    result[0] = 0;
                    result[1] = 4.5f;
                    break;
                case I_P:
                case I_P_AC:
                    result[0] = 0;
                    result[1] = 0.05;
                    break;
                case I_ASA:
                    result[0] = 0;
                    result[1] = 98f;
                    break;
                // Set to zero explicitly, which is the same pair an unlisted code gets.
                case A_IN_DC:
                case A_IN_AC:
                case V_IN_DC:
                case V_IN_AC:
                    result[0] = 0;
                    result[1] = 0;
                    break;
                case DDP_MV_DC:
                    result[0] = -3f;
                    result[1] = 0.15;
                    break;
                // For the three OHM_ codes the first element is larger than the second, unlike the
                // pairs above, so callers cannot assume result[0] <= result[1].
                case OHM_DR:
                    result[0] = 10;
                    result[1] = 0.15;
                    break;
                case OHM_ELE:
                    result[0] = 300;
                    result[1] = 0.15;
                    break;
                case OHM_TER:
                    result[0] = 1665;
                    result[1] = 0.15;
                    break;
            }
            return result;
        }


        /// <summary>
        /// A null name gets a new default MeasureUnitCoder on each call, never stored. A named
        /// lookup that yields null stores a default coder under that name, so later calls reuse it.
        /// The stored coder then joins the search in getText(int) and every matcher built after it,
        /// but not KNOWN_MEASURE_UNIT_MATCHER.
        /// </summary>
        private static MeasureUnitCoder ensureCoder(String coder)
        {
            
            MeasureUnitCoder mc = null;
            if (coder == null)
            {
                mc = new MeasureUnitCoder();
            }
            else
            {
                mc = CODERS[coder];
                if (mc == null)
                {
                    mc = new MeasureUnitCoder();
                    CODERS[coder] = mc;
                }
            }
            return mc;
        }

        /// <summary>
        /// Returns the coder's pattern text as is; a null name uses a default coder.
        /// </summary>
        public static String getKtMeasureUnitsPattern(String coder)
        {
            return ensureCoder(coder).KtMeasureUnitsPattern;
        }

       
        /// <summary>
        /// Renders with this one coder only. getText(int) treats an answer of "?" from here as not
        /// known and tries the next coder.
        /// </summary>
        public static String getText(int unit, String coder)
        {

            MeasureUnitCoder mc = ensureCoder(coder);
            return mc.getUnitText(unit);

        }

        /// <summary>
        /// Asks each registered coder in the map's key order and stops at the first answer other
        /// than "?", compared ignoring case. With no coders, or when every coder answers "?", the
        /// result is "?".
        /// </summary>
        public static String getText(int unit)
        {

        
            String result = "?";
            foreach (String coder in CODERS.Keys)
            {
                result = getText(unit, coder);
                if (!result.Equals("?", StringComparison.CurrentCultureIgnoreCase))
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when no codes are given or CODERS is empty. Otherwise it returns a matcher
        /// over every name each coder gives to each listed code, with duplicates shared between
        /// coders dropped by the set.
        /// </summary>
        private static ArrayStringMatcher getAllCodingMeasureUnitsMatcher(params int[] units)
        {

        
            if (units == null || units.Length == 0 || CODERS.Count == 0)
            {
                return null;
            }
            ISet<String> measureUnitsNames = new HashSet<String>();
            foreach (MeasureUnitCoder mc in CODERS.Values)
            {
                foreach (int unit in units)
                {
                    String name = mc.getUnitText(unit);
                    measureUnitsNames.Add(name);
                    if (unit == I)
                    {
                        measureUnitsNames.Add(mc.OldCurrentUnit);
                    }
                    if (unit == VOLT)
                    {
                        measureUnitsNames.Add(mc.OldVoltageUnit);
                    }
                    // Milliampere codes accept their name with an "m" in front as well: if a coder
                    // names I_P as X, both X and "mX" match.
                    if (isMilliAmpereUnit(unit))
                    {
                        name = ("m" + name);
                        measureUnitsNames.Add(name);
                    }
                }
            }
            return new ArrayStringMatcher(measureUnitsNames.ToArray());
        }


        /// <summary>
        /// Parses the text, swaps the TS/SA variant to suit tpCtrl, then renders the code again
        /// with the given coder. Only null or blank text gets -1 from getUnitFromText and is
        /// returned unchanged; other text that matches nothing comes back as DDP_DC's text.
        /// </summary>
        public static String ensureMeasureUnit(String measureUnit, String coder, bool tpCtrl)
        {
            String result = measureUnit;
            int unit = getUnitFromText(result);
            if (unit > -1)
            {
                unit = ensureTpCtrlMeasureUnit(unit, tpCtrl);
                result = getText(unit, coder);
                // Both predicates accept the same four codes, so "m" is added for exactly I_P,
                // I_ON, I_ON_AC and I_P_AC. Changing one list without the other changes when the
                // prefix appears.
                if (isMilliAmpereUnit(unit) && isMilliAmpereUnitNeeded(unit))
                {
                    result = "m" + result;
                }
            }
            return result;
        }

        /// <summary>
        /// With tpCtrl true the exit codes move to their SA form: DDP_DC_TS 14 becomes DDP_DC_SA
        /// 88, and DDP_AC_TS 15 becomes 89. With false, 88 goes back to 14 and 89 to 15. Every
        /// other code passes through, and applying it twice with the same flag equals applying it
        /// once.
        /// </summary>
        public static int ensureTpCtrlMeasureUnit(int unit, bool tpCtrl)
        {
            int result = unit;
            if (tpCtrl)
            {
                if (unit == DDP_AC_TS)
                {
                    result = DDP_AC_SA;
                }
                else if (unit == DDP_DC_TS)
                {
                    result = DDP_DC_SA;
                }
            }
            else
            {
                if (unit == DDP_AC_SA)
                {
                    result = DDP_AC_TS;
                }
                else if (unit == DDP_DC_SA)
                {
                    result = DDP_DC_TS;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the coder's prefix text; a null name uses a default coder.
        /// </summary>
        public static String getDdpPrefixText(String coder)
        {
            return ensureCoder(coder).DdpPrefixText;
        }

        /// <summary>
        /// The text form checks only the DC open-link codes, while the int overload also accepts
        /// the AC ones. The matcher is never null here, because the static constructor fills CODERS
        /// and nothing in this class removes entries. Null or blank text gives false.
        /// </summary>
        public static bool isOpenLinkMeasureUnit(String text)
        {
            bool result = false;
            if (text != null && text.Trim().Length > 0)
            {
                ArrayStringMatcher measureUnitMatcher =
                    getAllCodingMeasureUnitsMatcher(DDP_DC_TE,
                     DDP_DC_TS, DDP_DC_SA);
                result = measureUnitMatcher.match(text, true);
            }
            return result;
        }

        /// <summary>
        /// Only DDP_DC_TE names count as entry here, whereas the int overload also takes DDP_AC_TE.
        /// </summary>
        public static bool isOpenLinkEnterMeasureUnit(String text)
        {
            bool result = false;
            if (text != null && text.Trim().Length > 0)
            {
                ArrayStringMatcher measureUnitMatcher =
                    getAllCodingMeasureUnitsMatcher(DDP_DC_TE);
                result = measureUnitMatcher.match(text, true);
            }
            return result;
        }

        /// <summary>
        /// Exit text covers DDP_DC_TS and DDP_DC_SA only, so AC exit names give false.
        /// </summary>
        public static bool isOpenLinkExitMeasureUnit(String text)
        {
            bool result = false;
            if (text != null && text.Trim().Length > 0)
            {
                ArrayStringMatcher measureUnitMatcher =
                    getAllCodingMeasureUnitsMatcher(DDP_DC_TS,
                            DDP_DC_SA);
                result = measureUnitMatcher.match(text, true);
            }
            return result;
        }

        /// <summary>
        /// Enter and exit sets do not overlap; together they give true for the six TE, TS and SA
        /// codes of both DC and AC.
        /// </summary>
        public static bool isOpenLinkMeasureUnit(int unit)
        {
            return (isOpenLinkEnterMeasureUnit(unit) || isOpenLinkExitMeasureUnit(unit));
        }

        public static bool isOpenLinkEnterMeasureUnit(int unit)
        {
            return (unit == DDP_AC_TE || unit == DDP_DC_TE);
        }

        public static bool isOpenLinkExitMeasureUnit(int unit)
        {
            return (unit == DDP_AC_TS || unit == DDP_DC_TS || unit == DDP_AC_SA || unit == DDP_DC_SA);
        }

        /// <summary>
        /// Covers every DDP_DC_ and DDP_AC_ code, the E_ON, E_AUX and E_OFF codes, DDP_REF,
        /// DDP_TU_VIA, DDP_PBT and VOLT, 48 codes in all. DDP_MV_DC is not in the set.
        /// </summary>
        public static bool isDdpUnit(int unit)
        {
            bool result = false;
            switch (unit)
            {
                case DDP_REF:
                case DDP_TU_VIA:
                case DDP_DC:
                case DDP_PBT:
                case DDP_AC:
                case DDP_DC_TE:
                case DDP_AC_TE:
                case DDP_DC_TS:
                case DDP_AC_TS:
                case E_ON_2_DC:
                case E_ON_2_AC:
                case E_ON_3_DC:
                case E_ON_3_AC:
                case E_OFF_2:
                case DDP_DC_1:
                case DDP_AC_1:
                case DDP_DC_2:
                case DDP_AC_2:
                case DDP_DC_3:
                case DDP_AC_3:
                case DDP_DC_4:
                case DDP_AC_4:
                case E_AUX_DC:
                case E_AUX_AC:
                case E_OFF:
                case E_ON_DC:
                case E_ON_AC:
                case E_AUX2_DC:
                case E_AUX2_AC:
                case DDP_DC_SA:
                case DDP_AC_SA:
                case VOLT:
                case DDP_DC_5:
                case DDP_DC_7:
                case DDP_DC_8:
                case DDP_DC_9:
                case DDP_DC_10:
                case DDP_DC_11:
                case DDP_DC_12:
                case DDP_DC_13:
                case DDP_AC_5:
                case DDP_AC_7:
                case DDP_AC_8:
                case DDP_AC_9:
                case DDP_AC_10:
                case DDP_AC_11:
                case DDP_AC_12:
                case DDP_AC_13:
                    result = true;
            
            break;
            }

            return result;
        }
        public static bool isKwhUnit(int unit)
        {
            return (unit == KWH);
        }

        /// <summary>
        /// DC part of isDdpUnit; it includes DDP_REF, DDP_TU_VIA, DDP_PBT, E_OFF, E_OFF_2 and VOLT.
        /// Together with isDdpAcUnit it covers exactly the isDdpUnit set.
        /// </summary>
        public static bool isDdpDcUnit(int unit)
        {
            bool result = false;
            switch (unit)
            {
                case DDP_REF:
                case DDP_TU_VIA:
                case DDP_DC:
                case DDP_PBT:
                case DDP_DC_TE:
                case DDP_DC_TS:
                case E_ON_2_DC:
                case E_ON_3_DC:
                case E_OFF_2:
                case DDP_DC_1:
                case DDP_DC_2:
                case DDP_DC_3:
                case DDP_DC_4:
                case E_AUX_DC:
                case E_OFF:
                case E_ON_DC:
                case E_AUX2_DC:
                case DDP_DC_SA:
                case VOLT:
                case DDP_DC_5:
                case DDP_DC_7:
                case DDP_DC_8:
                case DDP_DC_9:
                case DDP_DC_10:
                case DDP_DC_11:
                case DDP_DC_12:
                case DDP_DC_13:
                    result = true;
                    break;
            }
        
            return result;
        }
        /// <summary>
        /// Every current code, including the A_IN_ and milliampere codes; a superset of
        /// isBronzeShuntUnit.
        /// </summary>
        public static bool isCurrentUnit(int unit)
        {
            bool result = false;
            switch (unit)
            {
                case I:
                case I_R:
                case I_P:
                case I_ASA:
                case I_C:
                case I_P_DC:
                case I_PP_AC:
                case I_DC:
                case I_AC:
                case I_R_AC:
                case I_1:
                case I_2:
                case I_ON:
                case IAL2:
                case IAL:
                case I_DR_AC:
                case I_ON_AC:
                case A_IN_DC:
                case A_IN_AC:
                case I_CX:
                case I_GND_AC:
                case I_P_AC:
                case I_GND_DC:
                case IAL3:
                case I_B:
                case I_C1:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// getAllCodingMeasureUnitsMatcher and ensureMeasureUnit use this set to accept or add the
        /// "m" prefix.
        /// </summary>
        public static bool isMilliAmpereUnit(int unit)
        {
            bool result = false;
            switch (unit)
            {
                case I_P:
                case I_ON:
                case I_ON_AC:
                case I_P_AC:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Holds the same four codes as isMilliAmpereUnit, so this second test in ensureMeasureUnit
        /// does not narrow the first.
        /// </summary>
        public static bool isMilliAmpereUnitNeeded(int unit)
        {
            bool result = false;
            switch (unit)
            {
                case I_P:
                case I_ON:
                case I_ON_AC:
                case I_P_AC:
                    result = true;
                    break;
            }
            return result;
        }

        public static bool isHighPrecision(int unit)
        {
            bool result = false;
            switch (unit)
            {
                case I_P:
                case I_ON:
                case I_ON_AC:
                case I_P_AC:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Voltage codes only. VOLT is not here; it belongs to the DDP sets.
        /// </summary>
        public static bool isVoltageUnit(int unit)
        {
            bool result = false;
            switch (unit)
            {
                case V:
                case V_DC:
                case V_AC:
                case V_IN_DC:
                case V_IN_AC:
                case V_GND_AC:
                case V_GND_DC:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// AC counterpart of isDdpDcUnit; the two sets share no code.
        /// </summary>
        public static bool isDdpAcUnit(int unit)
        {
            bool result = false;
            switch (unit)
            {
                case DDP_AC:
                case DDP_AC_TE:
                case DDP_AC_TS:
                case E_ON_2_AC:
                case E_ON_3_AC:
                case DDP_AC_1:
                case DDP_AC_2:
                case DDP_AC_3:
                case DDP_AC_4:
                case E_AUX_AC:
                case E_ON_AC:
                case E_AUX2_AC:
                case DDP_AC_SA:
                case DDP_AC_5:
                case DDP_AC_7:
                case DDP_AC_8:
                case DDP_AC_9:
                case DDP_AC_10:
                case DDP_AC_11:
                case DDP_AC_12:
                case DDP_AC_13:
                    result = true;
                    break;
            }
        
            return result;
        }

        /// <summary>
        /// Pairs the coupon-off DDP_PBT with the coupon-on I_P.
        /// </summary>
        public static bool isPbtUnit(int measureUnit)
        {
            return measureUnit == DDP_PBT ||
                    measureUnit == I_P;
        }
        /// <summary>
        /// A null code gives false, and only the six TEA_ codes (111 to 116) give true. PRESSURE_
        /// and TEMPERATURE_ codes 100 to 104 are outside this set.
        /// </summary>
        public static bool isTeaPressureUnit(int? measureUnit)
        {
            bool result = false;
            if (measureUnit != null)
            {
                switch (measureUnit)
                {
                    case TEA_PRESSURE_MP:
                    case TEA_PRESSURE_BP:
                    case TEA_THT:
                    case TEA_TEMPERATURE_CELSIUS:
                    case TEA_VBAT:
                    case TEA_XBAT:
                        result = true;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Every switch and list here uses these codes, and two equal case labels in one switch
        /// fail to compile, so each value must stay unique. Values are not contiguous (1-22, 30-34,
        /// 50-59, 70-96, 100-104, 111-116, 151-172, 200), so a code cannot be derived from its
        /// neighbours.
        /// </summary>
        public const int V = 1;
        public const int I = 2;
        public const int DDP_REF = 3;
        public const int I_R = 4;
        public const int DDP_TU_VIA = 5;
        public const int DDP_DC = 6;
        public const int DDP_PBT = 7;
        public const int I_P = 8;
        public const int DDP_AC = 9;
        public const int I_ASA = 10;
        public const int I_C = 11;
        public const int DDP_DC_TE = 12;
        public const int DDP_AC_TE = 13;
        public const int DDP_DC_TS = 14;
        public const int DDP_AC_TS = 15;
        public const int V_DC = 16;
        public const int V_AC = 17;
        public const int I_P_DC = 18;
        public const int I_PP_AC = 19;
        public const int I_DC = 20;
        public const int I_AC = 21;
        public const int I_R_AC = 22;
        public const int DDP_DC_1 = 50;
        public const int DDP_AC_1 = 51;
        public const int DDP_DC_2 = 52;
        public const int DDP_AC_2 = 53;
        public const int DDP_DC_3 = 54;
        public const int DDP_AC_3 = 55;
        public const int DDP_DC_4 = 56;
        public const int DDP_AC_4 = 57;
        public const int I_1 = 58;
        public const int I_2 = 59;
        public const int E_AUX_DC = 70;
        public const int E_AUX_AC = 71;
        public const int E_OFF = 72;
        public const int I_ON = 73;
        public const int E_ON_DC = 74;
        public const int E_ON_AC = 75;
        public const int IAL2 = 76;
        public const int IAL = 77;
        public const int IAL3 = 96;
        public const int MALT = 78;
        public const int I_DR_AC = 79;
        public const int I_ON_AC = 80;
        public const int E_ON_2_DC = 30;
        public const int E_ON_2_AC = 31;
        public const int E_ON_3_DC = 32;
        public const int E_ON_3_AC = 33;
        public const int E_OFF_2 = 34;
        public const int A_IN_DC = 81;
        public const int A_IN_AC = 82;
        public const int V_IN_DC = 83;
        public const int V_IN_AC = 84;
        public const int E_AUX2_DC = 85;
        public const int E_AUX2_AC = 86;
        public const int I_CX = 87;
        public const int DDP_DC_SA = 88;
        public const int DDP_AC_SA = 89;
        public const int VOLT = 90;
        public const int I_GND_AC = 91;
        public const int V_GND_AC = 92;
        public const int I_P_AC = 93;
        public const int I_GND_DC = 94;
        public const int V_GND_DC = 95;
        public const int PRESSURE_MILLIAMPERE = 100;
        public const int PRESSURE_MILLIBAR = 101;
        public const int PRESSURE_BAR = 102;
        public const int TEMPERATURE_CELSIUS = 103;
        public const int TEMPERATURE_FAHRENHEIT = 104;
        public const int TEA_PRESSURE_MP = 111;
        public const int TEA_PRESSURE_BP = 112;
        public const int TEA_THT = 113;
        public const int TEA_TEMPERATURE_CELSIUS = 114;
        public const int TEA_VBAT = 115;
        public const int TEA_XBAT = 116;
        public const int DDP_DC_5 = 151;
        public const int DDP_DC_7 = 152;
        public const int DDP_DC_8 = 153;
        public const int DDP_DC_9 = 154;
        public const int DDP_DC_10 = 155;
        public const int DDP_DC_11 = 156;
        public const int DDP_DC_12 = 157;
        public const int DDP_DC_13 = 158;
        public const int DDP_AC_5 = 159;
        public const int DDP_AC_7 = 160;
        public const int DDP_AC_8 = 161;
        public const int DDP_AC_9 = 162;
        public const int DDP_AC_10 = 163;
        public const int DDP_AC_11 = 164;
        public const int DDP_AC_12 = 165;
        public const int DDP_AC_13 = 166;
        public const int DDP_MV_DC = 167;
        public const int I_B = 168;
        public const int I_C1 = 169;
        public const int OHM_DR = 170;
        public const int OHM_ELE = 171;
        public const int OHM_TER = 172;
        public const int KWH = 200;

        /// <summary>
        /// Names accepted by the coder-taking methods, each registered in CODERS by the static
        /// constructor. Constant names and string values differ in places, so pass the constant
        /// rather than retyping the string.
        /// </summary>
        public const String CODER_STANDARD_ITALY = "StandardItaly";
        public const String CODER_GGN_ITALY = "FenviTorItaly";
        public const String CODER_STANDARD_SPAIN = "StandardSpain";
        public const String CODER_GGN_ALDEZO = "FenviTorSpain";
        public const String CODER_STANDARD_ENGLISH = "StandardEnglish";
        public const String CODER_DRANOVIO = "Dranovio";
        public const String CODER_DALRANOR = "Dalranor";
        public const String CODER_DORSATRA = "DorsaTra";

        /// <summary>
        /// Built once from the coders present when the static constructor runs; only
        /// isKnownMeasureUnit reads it.
        /// </summary>
        private static readonly ArrayStringMatcher KNOWN_MEASURE_UNIT_MATCHER;

        /// <summary>
        /// Shared by every lookup. The static constructor fills it, ensureCoder adds default coders
        /// for new names, and nothing in this class removes entries.
        /// </summary>
        private static readonly HashMap<String, MeasureUnitCoder> CODERS 
    = new HashMap<String, MeasureUnitCoder>();

            /// <summary>
            /// CODERS gets its instance from its field initializer before this body runs. The
            /// coders must be registered before the matcher is built, because
            /// getAllCodingMeasureUnitsMatcher returns null while CODERS is empty.
            /// </summary>
            static IMeasureUnit()
            {

                CODERS[CODER_STANDARD_ITALY] =new ItalyMeasureUnitCoder();
                CODERS[CODER_STANDARD_SPAIN] =new SpainMeasureUnitCoder();
                CODERS[CODER_GGN_ALDEZO] =new GGNAldezoMeasureUnitCoder();
                CODERS[CODER_GGN_ITALY] =new GGNItalyMeasureUnitCoder();
                CODERS[CODER_STANDARD_ENGLISH] =new EnglishMeasureUnitCoder();
                CODERS[CODER_DRANOVIO] =new DranovioMeasureUnitCoder();
                // Assigning the same key again replaces the first Dranovio coder, so it has only
                // one entry.
                CODERS[CODER_DRANOVIO] =new DranovioMeasureUnitCoder();
                CODERS[CODER_DALRANOR] = new DalranorMeasureUnitCoder();
                CODERS[CODER_DORSATRA] = new DorsaTraMeasureUnitCoder();

                // The known set is narrower than the candidate list in getUnitFromText: codes such
                // as E_OFF, I_ON, V_AC or PRESSURE_BAR parse there but are not known here.
                KNOWN_MEASURE_UNIT_MATCHER =
                    getAllCodingMeasureUnitsMatcher(
                            DDP_DC, DDP_AC,
                            DDP_DC_TE,
                            DDP_AC_TE,
                            DDP_DC_TS,
                            DDP_AC_TS,
                            DDP_PBT,
                            DDP_DC_SA,
                            DDP_AC_SA,
                            I,
                            I_C,
                            I_P,
                            V,
                            VOLT,
                            I_R,
                            DDP_DC_1,
                            DDP_AC_1,
                            DDP_DC_2,
                            DDP_AC_2,
                            DDP_DC_3,
                            DDP_AC_3,
                            DDP_DC_4,
                            DDP_AC_4,
                            DDP_DC_5,
                            DDP_AC_5,
                            DDP_DC_7,
                            DDP_AC_7,
                            DDP_DC_8,
                            DDP_AC_8,
                            DDP_DC_9,
                            DDP_AC_9,
                            DDP_DC_10,
                            DDP_AC_10,
                            DDP_DC_11,
                            DDP_AC_11,
                            DDP_DC_12,
                            DDP_AC_12,
                            DDP_DC_13,
                            DDP_AC_13,
                            DDP_MV_DC,
                            I_B,
                            I_C1,
                            OHM_DR,
                            OHM_ELE,
                            OHM_TER,
                            KWH,
                            DDP_TU_VIA,
                            I_1,
                            I_2
                    );
        }

    }
}
