/*
 * Maps integer cable codes to short text labels and back, and answers yes/no or numeric questions
 * about each code through static switch lookups. getText is the only source of labels. parseCable
 * walks the private ALL_CABLES array and returns the first code whose label matches, so array
 * order decides which code wins when two codes share a label. The Cables property builds a fresh
 * list on every read. Most predicates default to false and list the codes that return true, but
 * hasBronzeShunt, isBatteryMode, hasDoubleBatteryPack and hasG2OAcChannel default to true and list
 * the exceptions, so a newly added constant takes each method's default until it gets its own case
 * line.
 */
using System;
using TorneLor.utility;
namespace GalviNia.message.id
{
    /// <summary>
    /// Every member is a const, a static method or a static property, so nothing here needs an
    /// instance; cable codes move through the program as plain int or int? values rather than an
    /// enum.
    /// </summary>
    public sealed class ICable
    {
        /// <summary>
        /// Returns the display label for a cable code through one switch; parseCable does its
        /// reverse lookup by calling this method, so changing a label here also changes which text
        /// parses back to that code.
        /// </summary>
        public static string getText(int? cable)
        {
            // Fallback label kept for null, CABLE_UNKNOW and any code with no case below, such as
            // CABLE_GOLEM (500) or an unused number like 99.
            var result = "-";
            // A null code becomes 0, which is CABLE_UNKNOW; 0 has no case, so the result stays
            // "-".
            switch (cable ?? 0)
            {
                // CABLE_TP_TT is -1 and is held by neither ALL_CABLES nor Cables, so parseCable
                // never returns it even though it has a label here.
                case CABLE_TP_TT:
                    result = "TP-TT";
                    break;
                case CABLE_EPC_DF:
                    result = "EPC-DF";
                    break;
                case CABLE_EPC_DD:
                    result = "EPC-DD";
                    break;
                case CABLE_TP_ASA:
                    result = "TP-ASA";
                    break;
                case CABLE_TP_L:
                    result = "TP-L";
                    break;
                case CABLE_TP_PBT:
                    result = "TP-PBT";
                    break;
                case CABLE_TP_DSHU:
                    result = "TP-DSHU";
                    break;
                case CABLE_TP_MAN:
                    result = "TP-MAN";
                    break;
                case CABLE_TP_SHU:
                    result = "TP-SHU";
                    break;
                case CABLE_TP_FRO:
                    result = "TP-FRO";
                    break;
                case CABLE_TP_CTRL:
                    result = "TP-CTRL";
                    break;
                case CABLE_TP_FREE:
                    result = "TP-FREE";
                    break;
                case CABLE_EPC_DF_PBT:
                    result = "EPC-DF-PBT";
                    break;
                case CABLE_EPC_DF_PBT_AC:
                    // Labels may contain spaces and parentheses, and parseCable compares them
                    // whole, so "epc-df-pbt (ac)" finds 20 while "EPC-DF-PBT(AC)" without the
                    // space finds nothing.
                    result = "EPC-DF-PBT (AC)";
                    break;
                case CABLE_EPC_DD_PBT:
                    result = "EPC-DD-PBT";
                    break;
                case CABLE_EPC_IBK:
                    result = "EPC-IBK";
                    break;
                case CABLE_EPC_DA:
                    result = "EPC-DA";
                    break;
                case CABLE_TP_PBT_SOLRINEX:
                    result = "TP-PBT (SOLRINEX)";
                    break;

                // The family groups from 100 upward carry a prefix in their labels (IXTEFEN-, F-,
                // A-, T-), which keeps them distinct from the base labels; the G2O group further
                // down reuses base labels instead.
                case CABLE_IXTEFEN_TP_PBT:
                    result = "IXTEFEN-TP-PBT";
                    break;
                case CABLE_IXTEFEN_EPC_DF:
                    result = "IXTEFEN-EPC-DF";
                    break;
                case CABLE_IXTEFEN_EPC_DD:
                    result = "IXTEFEN-EPC-DD";
                    break;

                case CABLE_DALRANOR_EPC_DF_PBT:
                    result = "F-EPC-DF-PBT";
                    break;
                case CABLE_DALRANOR_EPC_DD_PBT:
                    result = "F-EPC-DD-PBT";
                    break;
                case CABLE_DALRANOR_TP_SHU:
                    result = "F-TP-SHU(O)";
                    break;
                case CABLE_DALRANOR_TP_PBT_FLU:
                    result = "F-TP-PBT-FLU(O)";
                    break;
                case CABLE_DALRANOR_TP_PBT:
                    result = "F-TP-PBT";
                    break;
                case CABLE_DALRANOR_TP_ALL:
                    result = "F-TP-ALL";
                    break;
                case CABLE_DALRANOR_CPC_S:
                    result = "F-CPC-S";
                    break;
                case CABLE_DALRANOR_CPC_SD:
                    result = "F-CPC-SD";
                    break;
                case CABLE_DALRANOR_CPO:
                    result = "F-CPO";
                    break;
                case CABLE_DALRANOR_CPC_D:
                    result = "F-CPC-D";
                    break;

                case CABLE_WELBEREL_EPC_DF_AL:
                    result = "A-EPC-DF-AL";
                    break;
                case CABLE_WELBEREL_TP_SHU_PBT:
                    result = "A-TP-SHU-PBT";
                    break;
                case CABLE_WELBEREL_EPC_DD_PBT:
                    result = "A-EPC-DD-PBT";
                    break;
                case CABLE_WELBEREL_MALT:
                    result = "A-MALT";
                    break;
                case CABLE_WELBEREL_EPC_DF_AL_AD:
                    result = "A-EPC-DF-AL-AD";
                    break;
                case CABLE_WELBEREL_TP_ALL:
                    result = "A-TP-ALL";
                    break;

                case CABLE_T_EPC_IBK:
                    result = "T-EPC-IBK";
                    break;
                case CABLE_T_TP_DSHU:
                    result = "T-TP-DSHU";
                    break;
                case CABLE_T_TP_PCR:
                    result = "T-TP-PCR";
                    break;
                case CABLE_T_TP_PBT:
                    result = "T-TP-PBT";
                    break;
                
                case CABLE_EPC_DF_AC:
                    result = "EPC-DF (AC)";
                    break;
                case CABLE_TP_PBT_AC:
                    result = "TP-PBT (AC)";
                    break;
                case CABLE_TP_SHU_PBT:
                    result = "TP-SHU-PBT";
                    break;
                case CABLE_EPC_DF_IO:
                    result = "EPC-DF-IO";
                    break;
                case CABLE_EPC_DF_MAR:
                    result = "EPC-DF-MAR";
                    break;
                case CABLE_TP_FREE_I:
                    result = "TP-FREE-I";
                    break;
                case CABLE_EPC_DF_HYB:
                    result = "EPC-DF-HYB";
                    break;
                case CABLE_EPC_DD_HYB:
                    result = "EPC-DD-HYB";
                    break;
                // The eight codes 200 to 207 get a channel-pair and range label rather than a
                // cable name; isAccuracy tests exactly this set.
                case CABLE_ACCURACY_CH12_250mV:
                    result = "CH12:250mV";
                    break;
                case CABLE_ACCURACY_CH12_20V:
                    result = "CH12:20V";
                    break;
                case CABLE_ACCURACY_CH12_50V:
                    result = "CH12:50V";
                    break;
                case CABLE_ACCURACY_CH12_100V:
                    result = "CH12:100V";
                    break;
                case CABLE_ACCURACY_CH34_250mV:
                    result = "CH34:250mV";
                    break;
                case CABLE_ACCURACY_CH34_20V:
                    result = "CH34:20V";
                    break;
                case CABLE_ACCURACY_CH34_50V:
                    result = "CH34:50V";
                    break;
                case CABLE_ACCURACY_CH34_100V:
                    result = "CH34:100V";
                    break;
                // Several G2O labels repeat base labels: 300 and 1 both give "EPC-DF", and
                // likewise 301 and 4, 302 and 9, 303 and 5, 307 and 8, 310 and 3, 311 and 2. In
                // ALL_CABLES each base code comes first, so parseCable resolves these texts to the
                // base codes.
                case CABLE_G2O_EPC_DF:
                    result = "EPC-DF";
                    break;
                case CABLE_G2O_TP_L:
                    result = "TP-L";
                    break;
                case CABLE_G2O_TP_L_4:
                    result = "TP-L-4";
                    break;
                case CABLE_G2O_TP_FRO:
                    result = "TP-FRO";
                    break;
                case CABLE_G2O_TP_PBT:
                    result = "TP-PBT";
                    break;
                case CABLE_G2O_EPC_DF_V:
                    result = "EPC-DF-V";
                    break;
                case CABLE_G2O_IOFF_DDP:
                    result = "IOFF-DDP";
                    break;
                case CABLE_G2O_IOFF_PBT:
                    result = "IOFF-PBT";
                    break;
                case CABLE_G2O_TP_SHU:
                    result = "TP-SHU";
                    break;
                case CABLE_G2O_TP_SHU_1:
                    result = "TP-SHU-1";
                    break;
                case CABLE_G2O_TP_SHU_4_8:
                    result = "TP-SHU-4-8";
                    break;
                case CABLE_G2O_TP_ASA:
                    result = "TP-ASA";
                    break;
                case CABLE_G2O_EPC_DD:
                    result = "EPC-DD";
                    break;
                case CABLE_G2O_EPC_DD_V:
                    result = "EPC-DD-V";
                    break;
                case CABLE_G2O_TP_OFF:
                    result = "TP-OFF";
                    break;
				// CABLE_TEA_G2P (400) forms a group of its own with this single label.
				case CABLE_TEA_G2P:
					result = "TEA-G2P";
					break;
                // The E group, codes 150 to 155, uses labels with no family prefix; none of them
                // collide with another label.
                case CABLE_E_CP_R:
                    result = "CP-R";
                    break;
                case CABLE_E_CP_RD:
                    result = "CP-RD";
                    break;
                case CABLE_E_CP_D:
                    result = "CP-D";
                    break;
                case CABLE_E_CP_MP_I:
                    result = "CP-MP-I";
                    break;
                case CABLE_E_CP_MP_E:
                    result = "CP-MP-E";
                    break;
                case CABLE_E_CP_PCR:
                    result = "CP-PCR";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Reverse of getText: scans ALL_CABLES in order, compares each label with text ignoring
        /// case under the current culture, and returns the first matching code. The result is null
        /// when nothing matches or text is null, because String.Equals with a null argument returns
        /// false.
        /// </summary>
        public static int? parseCable(string text)
        {
            // CABLE_UNKNOW is not in ALL_CABLES, so the text "-" does not give 0; it matches
            // CABLE_GOLEM (500), whose label falls through to "-".
            int? cable = null;

            // Linear scan that builds one label per entry through getText until a match is found.
            for (var i = 0; i < ALL_CABLES.Length; i++)
            {
                int value = ALL_CABLES[i];
                if (getText(value).Equals(text, StringComparison.CurrentCultureIgnoreCase))
                {
                    cable = value;
                    // Stopping at the first hit is what lets ALL_CABLES order decide between codes
                    // that share a label.
                    break;
                }
            }

            return cable;
        }

        /// <summary>
        /// Builds a value-plus-unit label from a reading in milli units. Above 1000 it divides by
        /// 1000 and puts "m" before the given unit, and when the value is whole it formats it as an
        /// int. Example with unit U: 1500 becomes 1.5 with "mU", 3000 becomes 3 with "mU", and 250
        /// stays 250 with "U".
        /// </summary>
        public static string getShuntText(double? millishunt, string unit)
        {
            // A null reading is treated as 0, which is whole, so it is formatted as the int 0
            // followed by the unchanged unit.
            double shunt = millishunt ?? 0;

            // The test is strictly greater: exactly 1000 stays 1000 with the plain unit, while
            // 1001 becomes 1.001 with the "m" prefix.
            if (shunt > 1000) {
                unit = "m" + unit;
                shunt /= 1000;
            }

            string shuntText = null;
            // Comparing the value with its int cast detects a fractional part; whole values are
            // passed to the formatter as an int rather than as a double.
            if (shunt != (int)shunt)
                shuntText = StringUtility.format("%s%s", shunt, unit);
            else
                shuntText = StringUtility.format("%s%s", (int)shunt, unit);

            return shuntText;
        }

        /// <summary>
        /// True only for the listed codes; any other value, including CABLE_UNKNOW and unknown
        /// numbers, returns false. The list spans the base, IXTEFEN, Dalranor, Welberel and T
        /// groups, all six E codes and three G2O codes.
        /// </summary>
        public static bool hasIOffPbt(int cable)
        {
            bool result = false;

            switch (cable)
            {
                case CABLE_TP_PBT:
                case CABLE_TP_DSHU:
                case CABLE_TP_MAN:
                case CABLE_TP_SHU:
                case CABLE_TP_FRO:
                case CABLE_TP_CTRL:
                case CABLE_EPC_DF_PBT:
                case CABLE_EPC_DD_PBT:
                case CABLE_TP_SHU_PBT:
                case CABLE_TP_PBT_SOLRINEX:
                case CABLE_EPC_DF_PBT_AC:
                case CABLE_EPC_DF_HYB:
                case CABLE_EPC_DD_HYB:
                case CABLE_IXTEFEN_TP_PBT:
                case CABLE_IXTEFEN_EPC_DD:
                case CABLE_DALRANOR_EPC_DF_PBT:
                case CABLE_DALRANOR_TP_SHU:
                case CABLE_DALRANOR_TP_PBT_FLU:
                case CABLE_DALRANOR_TP_PBT:
                case CABLE_DALRANOR_TP_ALL:
                case CABLE_DALRANOR_EPC_DD_PBT:
                case CABLE_DALRANOR_CPC_SD:
                case CABLE_DALRANOR_CPC_S:
                case CABLE_DALRANOR_CPO:
                case CABLE_DALRANOR_CPC_D:
                case CABLE_WELBEREL_EPC_DF_AL:
                case CABLE_WELBEREL_TP_SHU_PBT:
                case CABLE_WELBEREL_EPC_DD_PBT:
                case CABLE_WELBEREL_MALT:
                case CABLE_WELBEREL_EPC_DF_AL_AD:
                case CABLE_WELBEREL_TP_ALL:
                case CABLE_T_EPC_IBK:
                case CABLE_T_TP_DSHU:
                case CABLE_T_TP_PCR:
                case CABLE_T_TP_PBT:

                case CABLE_E_CP_R:
                case CABLE_E_CP_RD:
                case CABLE_E_CP_D:
                case CABLE_E_CP_MP_I:
                case CABLE_E_CP_MP_E:
                case CABLE_E_CP_PCR:

                // These three G2O codes plus CABLE_TP_PBT are exactly the codes isAlwaysPbtEnabled
                // reports, so every code that method accepts also passes here.
                case CABLE_G2O_IOFF_PBT:
                case CABLE_G2O_TP_PBT:
                case CABLE_G2O_TP_OFF:
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// True for CABLE_EPC_IBK (14) and the four T codes 140 to 143; every other code, including
        /// the other EPC codes, returns false.
        /// </summary>
        public static bool isGpsable(int cable)
        {
            bool isSecable = false;

            switch (cable)
            {
                case CABLE_EPC_IBK:
                case CABLE_T_EPC_IBK:
                case CABLE_T_TP_DSHU:
                case CABLE_T_TP_PCR:
                case CABLE_T_TP_PBT:
                    isSecable = true;
                    break;
            }

            return isSecable;
        }

        /// <summary>
        /// Defaults to true, so any code not listed, including CABLE_UNKNOW and unknown numbers,
        /// reports a shunt. The list holds the codes without one, among them all eight accuracy
        /// codes and most of the G2O codes.
        /// </summary>
        public static bool hasBronzeShunt(int cable)
        {
            bool hasShunt = true;

            switch (cable)
            {
                case CABLE_TP_L:
                case CABLE_TP_PBT:
                case CABLE_TP_FRO:
                case CABLE_TP_CTRL:
                case CABLE_TP_FREE:
                case CABLE_TP_PBT_SOLRINEX:
                case CABLE_IXTEFEN_TP_PBT:
                case CABLE_DALRANOR_TP_PBT_FLU:
                case CABLE_DALRANOR_TP_PBT:
                case CABLE_WELBEREL_TP_ALL:
                case CABLE_T_TP_DSHU:
                case CABLE_T_TP_PBT:
                // CABLE_E_CP_MP_E is the only E code in this list, so the other five E codes
                // report a shunt.
                case CABLE_E_CP_MP_E:
                case CABLE_ACCURACY_CH12_250mV:
                case CABLE_ACCURACY_CH12_20V:
                case CABLE_ACCURACY_CH12_50V:
                case CABLE_ACCURACY_CH12_100V:
                case CABLE_ACCURACY_CH34_250mV:
                case CABLE_ACCURACY_CH34_20V:
                case CABLE_ACCURACY_CH34_50V:
                case CABLE_ACCURACY_CH34_100V:
                case CABLE_G2O_TP_L:
                case CABLE_G2O_TP_L_4:
                case CABLE_G2O_TP_FRO:
                case CABLE_G2O_TP_PBT:
                case CABLE_G2O_EPC_DF_V:
                case CABLE_G2O_IOFF_DDP:
                case CABLE_G2O_IOFF_PBT:
                case CABLE_G2O_TP_SHU_4_8:
                case CABLE_G2O_TP_ASA:
                case CABLE_G2O_EPC_DD_V:
                case CABLE_G2O_TP_OFF:
				case CABLE_TEA_G2P:
					hasShunt = false;
                    break;
            }

            return hasShunt;
        }

        /// <summary>
        /// The literal 23 is CABLE_TP_FREE_I and 151 is CABLE_E_CP_RD. The five codes that return
        /// true are exactly those for which getSecondaryShuntUnit returns a nonzero value, so the
        /// two switches have to be changed together.
        /// </summary>
        public static bool hasMoreShunt(int cable)
        {
            bool result = false;

            switch (cable)
            {
                case 23:
                case CABLE_DALRANOR_CPC_SD:
                case CABLE_WELBEREL_EPC_DF_AL:
                case CABLE_WELBEREL_EPC_DF_AL_AD:
                case 151:
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns a unit number for a cable's secondary shunt, or 0 for any code outside the five
        /// cases. As in hasMoreShunt, 151 is CABLE_E_CP_RD and 23 is CABLE_TP_FREE_I.
        /// </summary>
        public static int getSecondaryShuntUnit(int cable)
        {
            // 0 is what every code without a secondary shunt gets, including unknown numbers.
            int shuntUnit = 0;

            switch (cable)
            {
                case CABLE_DALRANOR_CPC_SD:
                case 151:
                    shuntUnit = 4;
                    break;
                case CABLE_WELBEREL_EPC_DF_AL:
                    shuntUnit = 77;
                    break;
                case CABLE_WELBEREL_EPC_DF_AL_AD:
                    shuntUnit = 76;
                    break;
                case 23:
                    shuntUnit = 59;
                    break;
            }

            return shuntUnit;
        }

        /// <summary>
        /// The literals are CABLE_DALRANOR_EPC_DD_PBT, CPC_SD, CPC_S and CPC_D, the same cables
        /// that isScaledSampler checks.
        /// </summary>
        public static bool hasScalingFactor(int cable)
        {
            bool result = false;

            switch (cable)
            {
                // 125 is CABLE_DALRANOR_EPC_DD_PBT. 128 (CABLE_DALRANOR_CPO) is absent, although
                // getDevicePartitionScale0 and hasExternalAntenna group it with the three CPC
                // codes.
                case 125:
                case 126:// F-CPC-SD
                case 127:// F-CPC-S
                case 129:// F-CPC-D
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Defaults to true, so CABLE_UNKNOW and unknown numbers count as battery mode. The listed
        /// EPC, family and T codes and two E codes (CP-R and CP-RD) return false.
        /// </summary>
        public static bool isBatteryMode(int cable)
        {
            bool result = true;

            switch (cable)
            {
                case CABLE_EPC_DF:
                case CABLE_EPC_DF_PBT:
                case CABLE_EPC_IBK:
                case CABLE_EPC_DF_AC:
                case CABLE_EPC_DF_PBT_AC:
                case CABLE_EPC_DF_IO:
                case CABLE_EPC_DF_MAR:
                case CABLE_EPC_DF_HYB:
                case CABLE_IXTEFEN_EPC_DF:
                case CABLE_IXTEFEN_EPC_DD:
                case CABLE_DALRANOR_EPC_DF_PBT:
                case CABLE_DALRANOR_EPC_DD_PBT:
                case CABLE_DALRANOR_CPC_SD:
                case CABLE_DALRANOR_CPC_S:
                case CABLE_WELBEREL_EPC_DF_AL:
                case CABLE_WELBEREL_EPC_DF_AL_AD:
                case CABLE_T_EPC_IBK:
                case CABLE_T_TP_DSHU:
                case CABLE_T_TP_PCR:
                case CABLE_T_TP_PBT:
                case CABLE_E_CP_R:
                case CABLE_E_CP_RD:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Defaults to true; only these seven base EPC codes return false. Codes such as
        /// CABLE_EPC_DF_MAR or the family EPC codes, which isBatteryMode marks false, return true
        /// here, so the two answers do not follow from each other.
        /// </summary>
        public static bool hasDoubleBatteryPack(int cable)
        {
            bool result = true;

            switch (cable)
            {
                case CABLE_EPC_DF:
                case CABLE_EPC_DF_PBT:
                case CABLE_EPC_IBK:
                case CABLE_EPC_DF_AC:
                case CABLE_EPC_DF_PBT_AC:
                case CABLE_EPC_DF_IO:
                case CABLE_EPC_DF_HYB:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// True for exactly the contiguous block 200 to 207. The check is by listed case, not by
        /// range, so a new code inside that block is not picked up automatically.
        /// </summary>
        public static bool isAccuracy(int cable)
        {
            bool result = false;

            switch (cable)
            {
                case CABLE_ACCURACY_CH12_250mV:
                case CABLE_ACCURACY_CH12_20V:
                case CABLE_ACCURACY_CH12_50V:
                case CABLE_ACCURACY_CH12_100V:
                case CABLE_ACCURACY_CH34_250mV:
                case CABLE_ACCURACY_CH34_20V:
                case CABLE_ACCURACY_CH34_50V:
                case CABLE_ACCURACY_CH34_100V:
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Four codes; each of them also returns true from hasIOffPbt.
        /// </summary>
        public static bool isAlwaysPbtEnabled(int cable)
        {
            bool result = false;

            switch (cable)
            {
                case CABLE_TP_PBT:
                case CABLE_G2O_TP_PBT:
                case CABLE_G2O_IOFF_PBT:
                case CABLE_G2O_TP_OFF:
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// True only for the two IOFF codes, 305 and 306; both also return false from
        /// hasG2OAcChannel and from hasBronzeShunt.
        /// </summary>
        public static bool isIntensiveG2O(int cable)
        {
            return (cable == CABLE_G2O_IOFF_PBT)
                || (cable == CABLE_G2O_IOFF_DDP);
        }

        /// <summary>
        /// Only sampler 9 is scaled, and only on the four Dalranor cables that hasScalingFactor
        /// lists.
        /// </summary>
        public static bool isScaledSampler(int cable, int samplerID)
        {
            bool result = false;

            // Every branch requires samplerID 9, so cable 125 with sampler 8 gives false, and any
            // cable outside these four gives false whatever the sampler.
            if ((cable == CABLE_DALRANOR_EPC_DD_PBT && samplerID == 9)
                || (cable == CABLE_DALRANOR_CPC_SD && samplerID == 9)
                || (cable == CABLE_DALRANOR_CPC_S && samplerID == 9)
                || (cable == CABLE_DALRANOR_CPC_D && samplerID == 9))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Partition scale is 0.25 by default and 0.5 for the Dalranor CPC/CPO cables.
        /// </summary>
        public static double getDevicePartitionScale0(int cable)
        {
            // CABLE_DALRANOR_EPC_DD_PBT (125) keeps 0.25 here even though hasScalingFactor and
            // isScaledSampler accept it.
            double scale = 0.25;

            switch (cable)
            {
                case CABLE_DALRANOR_CPC_SD:
                case CABLE_DALRANOR_CPC_S:
                case CABLE_DALRANOR_CPO:
                case CABLE_DALRANOR_CPC_D:
                    scale = 0.5;
                    break;
            }

            return scale;
        }

        /// <summary>
        /// -1 sits below CABLE_UNKNOW and has a label only in getText.
        /// </summary>
        public const int CABLE_TP_TT = -1;
        /// <summary>
        /// 0 is the value getText uses for null. It has no label case and is not in ALL_CABLES, so
        /// parseCable never returns it, yet it is the first entry of Cables.
        /// </summary>
        public const int CABLE_UNKNOW = 0;
        /// <summary>
        /// Base codes run from 1 to 25 with no gaps; the two lookup arrays list several of them out
        /// of numeric order.
        /// </summary>
        public const int CABLE_EPC_DF = 1;
        public const int CABLE_EPC_DD = 2;
        public const int CABLE_TP_ASA = 3;
        public const int CABLE_TP_L = 4;
        public const int CABLE_TP_PBT = 5;
        public const int CABLE_TP_DSHU = 6;
        public const int CABLE_TP_MAN = 7;
        public const int CABLE_TP_SHU = 8;
        public const int CABLE_TP_FRO = 9;
        public const int CABLE_TP_CTRL = 10;
        public const int CABLE_TP_FREE = 11;
        public const int CABLE_EPC_DF_PBT = 12;
        public const int CABLE_EPC_DD_PBT = 13;
        public const int CABLE_EPC_IBK = 14;
        public const int CABLE_EPC_DF_AC = 15;
        public const int CABLE_TP_PBT_AC = 16;
        public const int CABLE_EPC_DA = 17;
        public const int CABLE_TP_SHU_PBT = 18;
        public const int CABLE_TP_PBT_SOLRINEX = 19;
        public const int CABLE_EPC_DF_PBT_AC = 20;
        public const int CABLE_EPC_DF_IO = 21;
        public const int CABLE_EPC_DF_MAR = 22;
        public const int CABLE_TP_FREE_I = 23;
        public const int CABLE_EPC_DF_HYB = 24;
        public const int CABLE_EPC_DD_HYB = 25;

        /// <summary>
        /// Each family group starts at a round number (100, 120, 130, 140, 150) and is numbered
        /// consecutively from there.
        /// </summary>
        public const int CABLE_IXTEFEN_TP_PBT = 100;
        public const int CABLE_IXTEFEN_EPC_DF = 101;
        public const int CABLE_IXTEFEN_EPC_DD = 102;

        public const int CABLE_DALRANOR_EPC_DF_PBT = 120;
        public const int CABLE_DALRANOR_TP_SHU = 121;
        public const int CABLE_DALRANOR_TP_PBT_FLU = 122;
        public const int CABLE_DALRANOR_TP_PBT = 123;
        public const int CABLE_DALRANOR_TP_ALL = 124;
        public const int CABLE_DALRANOR_EPC_DD_PBT = 125;
        public const int CABLE_DALRANOR_CPC_SD = 126;
        public const int CABLE_DALRANOR_CPC_S = 127;
        public const int CABLE_DALRANOR_CPO = 128;
        public const int CABLE_DALRANOR_CPC_D = 129;

        public const int CABLE_WELBEREL_EPC_DF_AL = 130;
        public const int CABLE_WELBEREL_TP_SHU_PBT = 131;
        public const int CABLE_WELBEREL_EPC_DD_PBT = 132;
        public const int CABLE_WELBEREL_MALT = 133;
        public const int CABLE_WELBEREL_EPC_DF_AL_AD = 134;
        public const int CABLE_WELBEREL_TP_ALL = 135;

        public const int CABLE_T_EPC_IBK = 140;
        public const int CABLE_T_TP_DSHU = 141;
        public const int CABLE_T_TP_PCR = 142;
        public const int CABLE_T_TP_PBT = 143;

        public const int CABLE_E_CP_R = 150;
        public const int CABLE_E_CP_RD = 151;
        public const int CABLE_E_CP_D = 152;
        public const int CABLE_E_CP_MP_I = 153;
        public const int CABLE_E_CP_MP_E = 154;
        public const int CABLE_E_CP_PCR = 155;

        /// <summary>
        /// Accuracy block: channel pair 12 uses 200 to 203 and pair 34 uses 204 to 207, with the
        /// ranges in the same order in both pairs.
        /// </summary>
        public const int CABLE_ACCURACY_CH12_250mV = 200;
        public const int CABLE_ACCURACY_CH12_20V = 201;
        public const int CABLE_ACCURACY_CH12_50V = 202;
        public const int CABLE_ACCURACY_CH12_100V = 203;
        public const int CABLE_ACCURACY_CH34_250mV = 204;
        public const int CABLE_ACCURACY_CH34_20V = 205;
        public const int CABLE_ACCURACY_CH34_50V = 206;
        public const int CABLE_ACCURACY_CH34_100V = 207;

        /// <summary>
        /// G2O block 300 to 314; CABLE_G2O_TP_L_4 is 313 although it is declared next to the other
        /// TP-L code.
        /// </summary>
        public const int CABLE_G2O_EPC_DF = 300;
        public const int CABLE_G2O_TP_L = 301;
        public const int CABLE_G2O_TP_FRO = 302;
        public const int CABLE_G2O_TP_PBT = 303;
        public const int CABLE_G2O_EPC_DF_V = 304;
        public const int CABLE_G2O_IOFF_DDP = 305;
        public const int CABLE_G2O_IOFF_PBT = 306;
        public const int CABLE_G2O_TP_SHU = 307;
        public const int CABLE_G2O_TP_SHU_1 = 308;
        public const int CABLE_G2O_TP_SHU_4_8 = 309;
        public const int CABLE_G2O_TP_ASA = 310;
        public const int CABLE_G2O_EPC_DD = 311;
        public const int CABLE_G2O_EPC_DD_V = 312;
        public const int CABLE_G2O_TP_L_4 = 313;
        public const int CABLE_G2O_TP_OFF = 314;

        public const int CABLE_TEA_G2P = 400;

        /// <summary>
        /// No label case and no entry in Cables, but it is listed in ALL_CABLES, so getText returns
        /// "-" for it.
        /// </summary>
        public const int CABLE_GOLEM = 500;
		
		/// <summary>
		/// Search order for parseCable. It omits CABLE_TP_TT and CABLE_UNKNOW and includes
		/// CABLE_GOLEM. Base codes come before the G2O codes, which is why shared labels resolve to
		/// the base codes. The shown code only reads it, in parseCable.
		/// </summary>
		private static readonly int[] ALL_CABLES =
		{
			ICable.CABLE_EPC_DF,
			ICable.CABLE_EPC_DD,
			ICable.CABLE_TP_ASA,
			ICable.CABLE_TP_L,
			ICable.CABLE_TP_PBT,
			ICable.CABLE_TP_DSHU,
			ICable.CABLE_TP_MAN,
			ICable.CABLE_TP_SHU,
			ICable.CABLE_TP_FRO,
			ICable.CABLE_TP_CTRL,
			ICable.CABLE_TP_FREE,
			ICable.CABLE_EPC_DF_PBT,
			ICable.CABLE_EPC_DF_HYB,
			ICable.CABLE_EPC_DD_PBT,
			ICable.CABLE_EPC_IBK,
			ICable.CABLE_EPC_DF_AC,
			ICable.CABLE_TP_PBT_AC,
			ICable.CABLE_EPC_DA,
			ICable.CABLE_TP_SHU_PBT,
			ICable.CABLE_TP_PBT_SOLRINEX,
			ICable.CABLE_EPC_DF_PBT_AC,
			ICable.CABLE_EPC_DF_IO,
			ICable.CABLE_EPC_DF_MAR,
			ICable.CABLE_EPC_DD_HYB,
			ICable.CABLE_TP_FREE_I,
			ICable.CABLE_IXTEFEN_TP_PBT,
			ICable.CABLE_IXTEFEN_EPC_DF,
			ICable.CABLE_IXTEFEN_EPC_DD,
			ICable.CABLE_DALRANOR_EPC_DF_PBT,
			ICable.CABLE_DALRANOR_EPC_DD_PBT,
			ICable.CABLE_DALRANOR_TP_SHU,
			ICable.CABLE_DALRANOR_TP_PBT_FLU,
			ICable.CABLE_DALRANOR_TP_PBT,
			ICable.CABLE_DALRANOR_TP_ALL,
			ICable.CABLE_DALRANOR_CPC_S,
			ICable.CABLE_DALRANOR_CPC_SD,
			ICable.CABLE_DALRANOR_CPO,
			ICable.CABLE_DALRANOR_CPC_D,
			ICable.CABLE_WELBEREL_EPC_DF_AL,
			ICable.CABLE_WELBEREL_TP_SHU_PBT,
			ICable.CABLE_WELBEREL_EPC_DF_AL_AD,
			ICable.CABLE_WELBEREL_TP_ALL,
			ICable.CABLE_WELBEREL_EPC_DD_PBT,
			ICable.CABLE_WELBEREL_MALT,
			ICable.CABLE_T_EPC_IBK,
			ICable.CABLE_T_TP_DSHU,
			ICable.CABLE_T_TP_PCR,
			ICable.CABLE_T_TP_PBT,
			ICable.CABLE_ACCURACY_CH12_250mV,
			ICable.CABLE_ACCURACY_CH12_20V,
			ICable.CABLE_ACCURACY_CH12_50V,
			ICable.CABLE_ACCURACY_CH12_100V,
			ICable.CABLE_ACCURACY_CH34_250mV,
			ICable.CABLE_ACCURACY_CH34_20V,
			ICable.CABLE_ACCURACY_CH34_50V,
			ICable.CABLE_ACCURACY_CH34_100V,
			ICable.CABLE_G2O_EPC_DF,
			ICable.CABLE_G2O_TP_L,
			ICable.CABLE_G2O_TP_L_4,
			ICable.CABLE_G2O_TP_FRO,
			ICable.CABLE_G2O_TP_PBT,
			ICable.CABLE_G2O_EPC_DF_V,
			ICable.CABLE_G2O_IOFF_DDP,
			ICable.CABLE_G2O_IOFF_PBT,
			ICable.CABLE_G2O_TP_SHU,
			ICable.CABLE_G2O_TP_SHU_1,
			ICable.CABLE_G2O_TP_SHU_4_8,
			ICable.CABLE_G2O_TP_ASA,
			ICable.CABLE_G2O_EPC_DD,
			ICable.CABLE_G2O_EPC_DD_V,
			ICable.CABLE_G2O_TP_OFF,
			ICable.CABLE_TEA_G2P,
			ICable.CABLE_GOLEM,
            ICable.CABLE_E_CP_R,
            ICable.CABLE_E_CP_RD,
            ICable.CABLE_E_CP_D,
            ICable.CABLE_E_CP_MP_I,
            ICable.CABLE_E_CP_MP_E,
            ICable.CABLE_E_CP_PCR,
        };

        /// <summary>
        /// Builds a new array on every read, so a caller may change or sort it without affecting
        /// later reads. It starts with CABLE_UNKNOW and leaves out CABLE_TP_TT, the whole G2O
        /// block, CABLE_TEA_G2P and CABLE_GOLEM.
        /// </summary>
        public static int[] Cables
        {
            get
            {
                return new int[] {
                    CABLE_UNKNOW,
                    CABLE_EPC_DF,
                    CABLE_EPC_DD,
                    CABLE_TP_ASA,
                    CABLE_TP_L,
                    CABLE_TP_PBT,
					CABLE_TP_PBT_SOLRINEX,
                    CABLE_TP_DSHU,
                    CABLE_TP_MAN,
                    CABLE_TP_SHU,
                    CABLE_TP_FRO,
                    CABLE_TP_CTRL,
                    CABLE_TP_FREE,
                    CABLE_EPC_DF_PBT,
                    CABLE_EPC_DF_HYB,
                    CABLE_EPC_DF_PBT_AC,
                    CABLE_EPC_DD_PBT,
                    CABLE_EPC_IBK,
                    CABLE_EPC_DF_AC,
                    CABLE_EPC_DD_HYB,
                    CABLE_TP_PBT_AC,
                    CABLE_EPC_DA,
                    CABLE_TP_SHU_PBT,
                    CABLE_EPC_DF_IO,
                    CABLE_EPC_DF_MAR,
                    CABLE_TP_FREE_I,
                    CABLE_IXTEFEN_TP_PBT,
                    CABLE_IXTEFEN_EPC_DF,
                    CABLE_IXTEFEN_EPC_DD,
                    CABLE_DALRANOR_EPC_DF_PBT,
                    CABLE_DALRANOR_EPC_DD_PBT,
                    CABLE_DALRANOR_TP_SHU,
                    CABLE_DALRANOR_TP_PBT_FLU,
                    CABLE_DALRANOR_TP_PBT,
                    CABLE_DALRANOR_TP_ALL,
					CABLE_DALRANOR_CPC_S,
                    CABLE_DALRANOR_CPC_SD,
                    CABLE_DALRANOR_CPO,
                    CABLE_DALRANOR_CPC_D,
					CABLE_WELBEREL_EPC_DF_AL,
                    CABLE_WELBEREL_TP_SHU_PBT,
                    CABLE_WELBEREL_EPC_DD_PBT,
                    CABLE_WELBEREL_MALT,
                    CABLE_WELBEREL_EPC_DF_AL_AD,
                    CABLE_WELBEREL_TP_ALL,
                    CABLE_T_EPC_IBK,
                    CABLE_T_TP_DSHU,
                    CABLE_T_TP_PCR,
                    CABLE_T_TP_PBT,
                    CABLE_ACCURACY_CH12_250mV,
                    CABLE_ACCURACY_CH12_20V,
                    CABLE_ACCURACY_CH12_50V,
                    CABLE_ACCURACY_CH12_100V,
                    CABLE_ACCURACY_CH34_250mV,
                    CABLE_ACCURACY_CH34_20V,
                    CABLE_ACCURACY_CH34_50V,
                    CABLE_ACCURACY_CH34_100V,
                    CABLE_E_CP_R,
                    CABLE_E_CP_RD,
                    CABLE_E_CP_D,
                    CABLE_E_CP_MP_I,
                    CABLE_E_CP_MP_E,
                    CABLE_E_CP_PCR,
                };
            }
        }

        /// <summary>
        /// True only for CABLE_TP_FRO (9) and CABLE_TP_CTRL (10). The G2O variant 302 is not
        /// included; hasG2OSecondPoint reports it.
        /// </summary>
        public static bool hasVirtualPoint(int cable)
        {
            return (cable == CABLE_TP_FRO)
                || (cable == CABLE_TP_CTRL);
        }

        /// <summary>
        /// Returns 5 for CABLE_T_TP_PBT and 0 for every other code and for null.
        /// </summary>
        public static int getResampledInstantOffSampler(int? cable)
        {
            int instantOffSampler = 0;

            if (cable != null && cable.Value == CABLE_T_TP_PBT)
            {
                instantOffSampler = 5;
            }

            return instantOffSampler;
        }

        /// <summary>
        /// Default is false, and only the listed EPC and Dalranor CPC/CPO cables return true.
        /// </summary>
        public static bool hasExternalAntenna(int cable)
        {
            // The four Dalranor codes here are the same four that getDevicePartitionScale0 raises
            // to 0.5.
            bool hasGnssAntenna = false;
            switch (cable)
            {
                case ICable.CABLE_EPC_DF:
                case ICable.CABLE_EPC_DD:
                case ICable.CABLE_DALRANOR_CPC_S:
                case ICable.CABLE_DALRANOR_CPC_SD:
                case ICable.CABLE_DALRANOR_CPO:
                case ICable.CABLE_DALRANOR_CPC_D:
                    hasGnssAntenna = true;
                    break;
            }
            return hasGnssAntenna;
        }

        /// <summary>
        /// True for the ten codes 120 to 129 and false for null or any other code. The switch on
        /// the nullable value matches constant patterns, so null would miss every case even without
        /// the outer check.
        /// </summary>
        public static bool isDalranorCable(int? cable)
        {
            bool isDalranorCable = false;

            if (cable != null)
            {
                switch (cable)
                {
                    case ICable.CABLE_DALRANOR_EPC_DF_PBT:
                    case ICable.CABLE_DALRANOR_TP_SHU:
                    case ICable.CABLE_DALRANOR_TP_PBT_FLU:
                    case ICable.CABLE_DALRANOR_TP_PBT:
                    case ICable.CABLE_DALRANOR_TP_ALL:
                    case ICable.CABLE_DALRANOR_EPC_DD_PBT:
                    case ICable.CABLE_DALRANOR_CPC_SD:
                    case ICable.CABLE_DALRANOR_CPO:
                    case ICable.CABLE_DALRANOR_CPC_S:
                    case ICable.CABLE_DALRANOR_CPC_D:
                        isDalranorCable = true;
                        break;
                }
            }

            return isDalranorCable;
        }

        /// <summary>
        /// True for 314 and 303 only. The lifted == on int? is false for null, so null also returns
        /// false.
        /// </summary>
        public static bool isG2OCustomOnOffCable(int? cable)
        {
            if (cable != null)
            {
                if (cable == CABLE_G2O_TP_OFF || cable == CABLE_G2O_TP_PBT)
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Defaults to true for every code outside the five listed, so CABLE_UNKNOW and non-G2O
		/// codes also return true.
		/// </summary>
		public static bool hasG2OAcChannel(int cable)
		{
			bool hasAc = true;
			switch (cable)
			{
			    case CABLE_G2O_EPC_DF_V:
			    case CABLE_G2O_IOFF_DDP:
			    case CABLE_G2O_IOFF_PBT:
			    case CABLE_G2O_EPC_DD_V:
			    case CABLE_G2O_TP_OFF:
				    hasAc = false;
				    break;
			}
			return hasAc;
		}

        /// <summary>
        /// True for 302 and 309 only; null and every other code return false.
        /// </summary>
        public static bool hasG2OSecondPoint(int? cable)
        {
            bool hasSecondPoint = false;

            if (cable != null)
            {
                switch (cable)
                {
                    case ICable.CABLE_G2O_TP_FRO:
                    case ICable.CABLE_G2O_TP_SHU_4_8:
                        hasSecondPoint = true;
                        break;
                }
            }

            return hasSecondPoint;
        }

        /// <summary>
        /// True for five of the six E codes; CABLE_E_CP_RD (151), null and all other codes return
        /// false.
        /// </summary>
        public static bool isInvertedCouponOnCurrent(int? cable)
        {
            bool isInvertedCouponOnCurrent = false;

            if (cable != null)
            {
                switch (cable)
                {
                    case ICable.CABLE_E_CP_R:
                    case ICable.CABLE_E_CP_D:
                    case ICable.CABLE_E_CP_MP_I:
                    case ICable.CABLE_E_CP_MP_E:
                    case ICable.CABLE_E_CP_PCR:
                        isInvertedCouponOnCurrent = true;
                        break;
                }
            }

            return isInvertedCouponOnCurrent;
        }
    }
}
