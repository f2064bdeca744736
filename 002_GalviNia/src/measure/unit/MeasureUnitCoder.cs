/*
 * Maps numeric IMeasureUnit codes to display texts for one coding, and tells whether a text is the
 * coding's PBT potential unit. The constructor stores the prefix and the two old unit names, then
 * fills one dictionary: first the potential-difference entries built from the prefix, then the
 * fixed texts. Derived coders change only the constructor arguments. With the DorsaTra coder,
 * DDP_DC reads "Vp.dc" while V_DC reads "V.dc" as in every coding. Lookups never fail, because a
 * code with no entry gives "?".
 */
using System;
using System.Collections.Generic;
using GalviNia.message.id;

namespace GalviNia.measure.unit
{
	/// <summary>
	/// Text of each IMeasureUnit code in one coding. The potential-difference units are written
	/// with the coding's prefix followed by their qualifier (for example "Ddp.dc"); the other units
	/// have the same text in every coding. A unit the coding does not know is written "?".
	/// The parameterless coder is the Italian standard one.
	/// </summary>
	public class MeasureUnitCoder
	{
		private const string UNKNOWN_TEXT = "?";

		/// <summary>
		/// Filled only during construction. putUnitText replaces an existing entry, so if two
		/// constants share a value, the later call wins.
		/// </summary>
		private readonly IDictionary<int, string> texts = new Dictionary<int, string>();
		private readonly string ddpPrefixText;
		/// <summary>
		/// Handed back unchanged by the properties below; these names are not entries of texts.
		/// </summary>
		private readonly string oldCurrentUnit;
		private readonly string oldVoltageUnit;

		public MeasureUnitCoder() : this("Ddp", "A", "Vcc")
		{
		}

		protected MeasureUnitCoder(string ddpPrefixText, string oldCurrentUnit, string oldVoltageUnit)
		{
			this.ddpPrefixText = ddpPrefixText;
			this.oldCurrentUnit = oldCurrentUnit;
			this.oldVoltageUnit = oldVoltageUnit;
			// putUnitText is virtual and these calls run inside the base constructor, so an
			// override runs before the derived constructor's body.
			putDdpTexts();
			putOtherTexts();
		}

		public virtual string DdpPrefixText
		{
			get
			{
				return ddpPrefixText;
			}
		}

		/// <summary>
		/// Wildcard pattern that matches every potential-difference text of this coding.
		/// </summary>
		public virtual string KtMeasureUnitsPattern
		{
			get
			{
				// For example, the Spanish coder gives "Dp.*".
				return ddpPrefixText + ".*";
			}
		}

		public virtual string OldCurrentUnit
		{
			get
			{
				return oldCurrentUnit;
			}
		}

		public virtual string OldVoltageUnit
		{
			get
			{
				return oldVoltageUnit;
			}
		}

		public virtual string getUnitText(int unit)
		{
			string text;
			// A code missing from the dictionary gives "?" instead of throwing, so callers get
			// printable text for any code.
			if (texts.TryGetValue(unit, out text))
			{
				return text;
			}
			return UNKNOWN_TEXT;
		}

		public virtual bool isDdpPbt(string measureUnit)
		{
			// Trims the input and compares it with the coding's PBT text, ignoring case under the
			// current culture. With the Dalranor coder, " ep.PBT " matches "Ep.pbt" while
			// "Ddp.pbt" does not. Null gives false.
			return measureUnit != null && measureUnit.Trim().Equals(getUnitText(IMeasureUnit.DDP_PBT), StringComparison.CurrentCultureIgnoreCase);
		}

		protected internal virtual void putUnitText(int unit, string text)
		{
			texts[unit] = text;
		}

		private void putDdp(int unit, string qualifier)
		{
			// Joins the prefix, a dot and the qualifier: prefix "Ddp" with qualifier "dc.te" gives
			// "Ddp.dc.te".
			putUnitText(unit, ddpPrefixText + "." + qualifier);
		}

		private void putDdpTexts()
		{
			// Each qualifier comes as a DC and AC pair; the numbered pairs run from 1 to 13
			// without 6.
			putDdp(IMeasureUnit.DDP_REF, "ref");
			putDdp(IMeasureUnit.DDP_TU_VIA, "tu");
			putDdp(IMeasureUnit.DDP_DC, "dc");
			putDdp(IMeasureUnit.DDP_AC, "ac");
			putDdp(IMeasureUnit.DDP_PBT, "pbt");
			putDdp(IMeasureUnit.DDP_DC_TE, "dc.te");
			putDdp(IMeasureUnit.DDP_AC_TE, "ac.te");
			putDdp(IMeasureUnit.DDP_DC_TS, "dc.ts");
			putDdp(IMeasureUnit.DDP_AC_TS, "ac.ts");
			putDdp(IMeasureUnit.DDP_DC_SA, "dc.sa");
			putDdp(IMeasureUnit.DDP_AC_SA, "ac.sa");
			putDdp(IMeasureUnit.DDP_MV_DC, "mv.dc");
			putDdp(IMeasureUnit.DDP_DC_1, "dc.1");
			putDdp(IMeasureUnit.DDP_AC_1, "ac.1");
			putDdp(IMeasureUnit.DDP_DC_2, "dc.2");
			putDdp(IMeasureUnit.DDP_AC_2, "ac.2");
			putDdp(IMeasureUnit.DDP_DC_3, "dc.3");
			putDdp(IMeasureUnit.DDP_AC_3, "ac.3");
			putDdp(IMeasureUnit.DDP_DC_4, "dc.4");
			putDdp(IMeasureUnit.DDP_AC_4, "ac.4");
			putDdp(IMeasureUnit.DDP_DC_5, "dc.5");
			putDdp(IMeasureUnit.DDP_AC_5, "ac.5");
			putDdp(IMeasureUnit.DDP_DC_7, "dc.7");
			putDdp(IMeasureUnit.DDP_AC_7, "ac.7");
			putDdp(IMeasureUnit.DDP_DC_8, "dc.8");
			putDdp(IMeasureUnit.DDP_AC_8, "ac.8");
			putDdp(IMeasureUnit.DDP_DC_9, "dc.9");
			putDdp(IMeasureUnit.DDP_AC_9, "ac.9");
			putDdp(IMeasureUnit.DDP_DC_10, "dc.10");
			putDdp(IMeasureUnit.DDP_AC_10, "ac.10");
			putDdp(IMeasureUnit.DDP_DC_11, "dc.11");
			putDdp(IMeasureUnit.DDP_AC_11, "ac.11");
			putDdp(IMeasureUnit.DDP_DC_12, "dc.12");
			putDdp(IMeasureUnit.DDP_AC_12, "ac.12");
			putDdp(IMeasureUnit.DDP_DC_13, "dc.13");
			putDdp(IMeasureUnit.DDP_AC_13, "ac.13");
		}

		private void putOtherTexts()
		{
			// These texts ignore the coding's prefix and old units, so they are the same for every
			// coder.
			putUnitText(IMeasureUnit.V, "V");
			putUnitText(IMeasureUnit.V_DC, "V.dc");
			putUnitText(IMeasureUnit.V_AC, "V.ac");
			putUnitText(IMeasureUnit.V_IN_DC, "V.in.dc");
			putUnitText(IMeasureUnit.V_IN_AC, "V.in.ac");
			putUnitText(IMeasureUnit.V_GND_DC, "V.gnd.dc");
			putUnitText(IMeasureUnit.V_GND_AC, "V.gnd.ac");
			putUnitText(IMeasureUnit.VOLT, "Volt");
			putUnitText(IMeasureUnit.I, "I");
			putUnitText(IMeasureUnit.I_R, "I.r");
			putUnitText(IMeasureUnit.I_R_AC, "I.r.ac");
			putUnitText(IMeasureUnit.I_P, "I.p");
			putUnitText(IMeasureUnit.I_P_DC, "I.p.dc");
			putUnitText(IMeasureUnit.I_P_AC, "I.p.ac");
			putUnitText(IMeasureUnit.I_PP_AC, "I.pp.ac");
			putUnitText(IMeasureUnit.I_ASA, "I.asa");
			putUnitText(IMeasureUnit.I_C, "I.c");
			putUnitText(IMeasureUnit.I_C1, "I.c1");
			putUnitText(IMeasureUnit.I_CX, "I.cx");
			putUnitText(IMeasureUnit.I_B, "I.b");
			putUnitText(IMeasureUnit.I_DC, "I.dc");
			putUnitText(IMeasureUnit.I_AC, "I.ac");
			putUnitText(IMeasureUnit.I_1, "I.1");
			putUnitText(IMeasureUnit.I_2, "I.2");
			putUnitText(IMeasureUnit.I_ON, "I.on");
			putUnitText(IMeasureUnit.I_ON_AC, "I.on.ac");
			putUnitText(IMeasureUnit.I_DR_AC, "I.dr.ac");
			putUnitText(IMeasureUnit.I_GND_DC, "I.gnd.dc");
			putUnitText(IMeasureUnit.I_GND_AC, "I.gnd.ac");
			putUnitText(IMeasureUnit.IAL, "I.al");
			putUnitText(IMeasureUnit.IAL2, "I.al.2");
			putUnitText(IMeasureUnit.IAL3, "I.al.3");
			putUnitText(IMeasureUnit.A_IN_DC, "A.in.dc");
			putUnitText(IMeasureUnit.A_IN_AC, "A.in.ac");
			putUnitText(IMeasureUnit.E_OFF, "E.off");
			putUnitText(IMeasureUnit.E_OFF_2, "E.off.2");
			putUnitText(IMeasureUnit.E_ON_DC, "E.on.dc");
			putUnitText(IMeasureUnit.E_ON_AC, "E.on.ac");
			putUnitText(IMeasureUnit.E_ON_2_DC, "E.on.2.dc");
			putUnitText(IMeasureUnit.E_ON_2_AC, "E.on.2.ac");
			putUnitText(IMeasureUnit.E_ON_3_DC, "E.on.3.dc");
			putUnitText(IMeasureUnit.E_ON_3_AC, "E.on.3.ac");
			putUnitText(IMeasureUnit.E_AUX_DC, "E.aux.dc");
			putUnitText(IMeasureUnit.E_AUX_AC, "E.aux.ac");
			putUnitText(IMeasureUnit.E_AUX2_DC, "E.aux2.dc");
			putUnitText(IMeasureUnit.E_AUX2_AC, "E.aux2.ac");
			putUnitText(IMeasureUnit.MALT, "Malt");
			putUnitText(IMeasureUnit.OHM_DR, "Ohm.dr");
			putUnitText(IMeasureUnit.OHM_ELE, "Ohm.ele");
			putUnitText(IMeasureUnit.OHM_TER, "Ohm.ter");
			putUnitText(IMeasureUnit.KWH, "kWh");
			putUnitText(IMeasureUnit.PRESSURE_MILLIAMPERE, "mA");
			putUnitText(IMeasureUnit.PRESSURE_MILLIBAR, "mBar");
			putUnitText(IMeasureUnit.PRESSURE_BAR, "Bar");
			putUnitText(IMeasureUnit.TEMPERATURE_CELSIUS, "°C");
			putUnitText(IMeasureUnit.TEMPERATURE_FAHRENHEIT, "°F");
			putUnitText(IMeasureUnit.TEA_PRESSURE_MP, "Tea.mp");
			putUnitText(IMeasureUnit.TEA_PRESSURE_BP, "Tea.bp");
			putUnitText(IMeasureUnit.TEA_THT, "Tea.tht");
			putUnitText(IMeasureUnit.TEA_TEMPERATURE_CELSIUS, "Tea.°C");
			putUnitText(IMeasureUnit.TEA_VBAT, "Tea.vbat");
			putUnitText(IMeasureUnit.TEA_XBAT, "Tea.xbat");
		}
	}
}
