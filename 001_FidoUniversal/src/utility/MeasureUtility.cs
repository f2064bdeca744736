/*
 * Turns raw nullable integer readings into doubles, with NaN standing for a missing reading.
 */
using GalviNia.utility;

namespace FidoUniversal.utility
{
    public sealed class MeasureUtility
    {
        public static double getMeasureValue(int? value, int input, double limit, double offset, double fullscale, bool magnify)
        {
            if (value == null) 
            {
                return double.NaN;
            }

            double measureValue = double.NaN;

            // Input 254 skips scaling, so a raw 12345 becomes 12.345. Any other input goes through
            // SamplerUtility.getHumanValue with the given limit, offset, fullscale and magnify
            // values.
            if (input == 254)
            {
                measureValue = value.Value / 1000.0;
            }
            else
            {
                measureValue = SamplerUtility.getHumanValue(limit, offset, fullscale, value.Value, magnify);
            }
            
            return measureValue;
        }

        public static double getNumericValue(int? value, double max)
        {
            if ( value == null)
            {
                return double.NaN;
            }
            else
            {
                double numeric = value.Value;
                // Clamps to the range 0 to max: with max 100, -5 gives 0 and 140 gives 100.
                if (numeric < 0)
                {
                    numeric = 0;
                }
                else if (numeric > max)
                {
                    numeric = max;
                }
                return numeric;
            }
        }
    }
}
