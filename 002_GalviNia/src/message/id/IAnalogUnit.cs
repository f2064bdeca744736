using System;
using System.Collections.Generic;
using System.Linq;

namespace GalviNia.message.id
{
    /// <summary>
    /// This class represent the possible ANALOG VALUE unit
    /// </summary>
    public sealed class IAnalogUnit
    {
        /// <summary>
        /// Unknown Unit
        /// </summary>
        public const int UNIT_UNKNOWN = 0;
        /// <summary>
        /// CELSIUS
        /// </summary>
        public const int UNIT_CELSIUS = 1;
        /// <summary>
        /// FAHRENHEIT
        /// </summary>
        public const int UNIT_FAHRENHEIT = 2;
        /// <summary>
        /// BAR
        /// </summary>
        public const int UNIT_BAR = 3;
        /// <summary>
        /// MILLIBAR
        /// </summary>
        public const int UNIT_MILLIBAR = 4;
        /// <summary>
        /// MILLIAMPERE
        /// </summary>
        public const int UNIT_MILLIAMPERE = 5;
        /// <summary>
        /// "psi" 
        /// </summary>
        public const int UNIT_PSI = 6;
        /// <summary>
        /// "pH" 
        /// </summary>
        public const int UNIT_PH = 7;
        /// <summary>
        /// "mg/l"
        /// </summary>
        public const int UNIT_CLORE = 8;
        /// <summary>
        /// "num/5s" 
        /// </summary>
        public const int UNIT_TICK = 9;
        /// <summary>
        /// "mg/h"
        /// </summary>
        public const int UNIT_MQ_HOUR = 10;

        /// <summary>
        /// Indicates the list of possible transmitter output unit measures.
        /// </summary>
        public static readonly IList<string> TRANSMITTER_UNIT_TEXT_VALUES = new List<string>() { "mBar", "Bar", "mA" };

        /// <summary>
        /// Indicates the text representing the analog unit.
        /// </summary>
        /// <param name="unit">The integer identifying the unit</param>
        /// <returns>The text representing the analog unit.</returns>
        public static String getUnitText(int? unit)
        {
            var text = "";

            // Only units 1 to 5 have text. Null, UNIT_UNKNOWN and units 6 to 10 all give an empty
            // string, even though their docs show text such as "psi".
            switch (unit)
            {
                case UNIT_CELSIUS: text = "°C"; break;
                case UNIT_FAHRENHEIT: text = "°F"; break;
                case UNIT_BAR: text = "Bar"; break;
                case UNIT_MILLIBAR: text = "mBar"; break;
                case UNIT_MILLIAMPERE: text = "mA"; break;
            }
            return text;
        }

        /// <summary>
        /// Indicates the unit from its text.
        /// </summary>
        /// <param name="unit">The text representing the unit.</param>
        /// <returns>The unit identifier.</returns>
        public static int? getUnit(String unit)
        {
            // Null, blank and unmatched text all give UNIT_UNKNOWN (0), never null, despite the
            // nullable return type.
            int? result = UNIT_UNKNOWN;

            if (unit != null)
            {
                // Trimming first means " mBar " matches. Comparison is ordinal and ignores case,
                // so "MBAR" also maps to UNIT_MILLIBAR.
                unit = unit.Trim();

                // Bare "C" and "F" are accepted as well as the degree forms that getUnitText
                // produces.
                if (unit.Equals("°C", StringComparison.OrdinalIgnoreCase) || unit.Equals("C", StringComparison.OrdinalIgnoreCase))
                {
                    result = UNIT_CELSIUS;
                }
                else if (unit.Equals("°F", StringComparison.OrdinalIgnoreCase) || unit.Equals("F", StringComparison.OrdinalIgnoreCase))
                {
                    result = UNIT_FAHRENHEIT;
                }
                else if (unit.Equals("Bar", StringComparison.OrdinalIgnoreCase))
                {
                    result = UNIT_BAR;
                }
                else if (unit.Equals("mBar", StringComparison.OrdinalIgnoreCase) || unit.Equals("milliBar", StringComparison.OrdinalIgnoreCase))
                {
                    result = UNIT_MILLIBAR;
                }
                else if (unit.Equals("mA", StringComparison.OrdinalIgnoreCase))
                {
                    result = UNIT_MILLIAMPERE;
                }
            }
            return result;
        }
    }
}
