/*
 * Signal polarity codes, and parseText, which turns a DIR or INV token into one of them.
 */
using System;

namespace GalviNia.message.id
{
    public sealed class ISignalPolarity
    {
        /**
         * Unknown polarity.
         * <p>
         * It has been decided by default for old preinstalls.
         */
        public const int POLARITY_UNKNOWN = 0;

        /**
         * Normal polarity.
         */
        public const int POLARITY_NORMAL = 1;

        /**
         * Inverse polarity.
         */
        public const int POLARITY_INVERSE = 2;

        public static int parseText(string text)
        {
            int polarity = ISignalPolarity.POLARITY_UNKNOWN;
            if (text != null && text.Length > 0)
            {
                text = text.Trim();
                // The text is trimmed first and then compared ignoring case under the current
                // culture, so " inv " gives POLARITY_INVERSE (2). Null, empty or whitespace-only
                // input, or any other text, gives POLARITY_UNKNOWN (0).
                if (text.Equals("DIR", StringComparison.CurrentCultureIgnoreCase))
                {
                    polarity = ISignalPolarity.POLARITY_NORMAL;
                }
                else if (text.Equals("INV", StringComparison.CurrentCultureIgnoreCase))
                {
                    polarity = ISignalPolarity.POLARITY_INVERSE;
                }
            }
            return polarity;
        }
    }
}
