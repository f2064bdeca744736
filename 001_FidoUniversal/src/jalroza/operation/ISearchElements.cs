/*
 * Turns point names and search text into comma-delimited element strings for matching. Both paths
 * first replace separator characters with spaces and split the text on spaces through
 * StringUtil.splitText. Each word is then broken into runs of digits and runs of other characters,
 * and digit runs are normalized through a numeric parse. composeSearchElements builds the stored
 * form, with each run fenced by doubled commas. getLikeElement and getMatcherElement build a
 * pattern whose runs are joined by a wildcard, '%' or '*', so that the runs must appear in order.
 */
using System;
using System.Collections.Generic;
using System.Text;

using TorneLor.util;

namespace FidoUniversal.jalroza.operation
{
    public sealed class ISearchElements
    {
        const int STATE_UNKNOWN = 0;
        const int STATE_ALPHABETIC = 1;
        const int STATE_NUMERIC = 2;

        /// <summary>
        /// Returns null for null or blank input. For a name whose single element is AB12, the runs
        /// AB and 12 are joined by ",," and the whole is wrapped in ",,", giving ",,AB,,12,,".
        /// Doubling the commas gives every run its own comma on each side.
        /// </summary>
        public static string composeSearchElements(string pointName)
        {
            string[] arrayElements = SplitElements(pointName);

            if (arrayElements == null || arrayElements.Length == 0)
            {
                return null;
            }

            StringBuilder buffer = new StringBuilder();
            buffer.Append(",,");

            for (int i = 0; i < arrayElements.Length; i++)
            {
                string element = arrayElements[i];

                buffer.Append(ComposeAlfaNumricElements(element, ",,", false)).Append(",,");
            }

            return buffer.ToString();
        }

        private static string[] SplitElements(string text)
        {
            if (text == null || text.Trim().Length == 0)
            {
                return null;
            }

            // Each of these separators becomes a space, so the split below sees only words.
            text = text.Replace("/", " ");
            text = text.Replace(".", " ");
            text = text.Replace(",", " ");
            text = text.Replace(";", " ");
            text = text.Replace("\\", " ");
            text = text.Replace("_", " ");
            text = text.Replace("-", " ");
            text = text.Replace(":", " ");
            text = text.Replace("  ", " ");

            return StringUtil.splitText(text, ' ', true);
        }

        private static string ComposeAlfaNumricElements(string text, string separator, bool useJolly)
        {
            return ComposeAlfaNumricElements(text, separator, useJolly, '%');
        }

        /// <summary>
        /// Joins the runs with separator and returns an empty string when there are no runs.
        /// </summary>
        private static string ComposeAlfaNumricElements(string text, string separator, bool useJolly, char jolly)
        {
            StringBuilder buffer = new StringBuilder();
            string[] elements = DecomposeAlfaNumricElements(text, useJolly, jolly);

            if (elements != null && elements.Length > 0)
            {
                buffer.Append(elements[0]);

                for (int index = 1; index < elements.Length; index++)
                {
                    buffer.Append(separator).Append(elements[index]);
                }
            }

            return buffer.ToString();
        }

        private static string[] DecomposeAlfaNumricElements(string text, bool useJolly)
        {
            return DecomposeAlfaNumricElements(text, useJolly, '%');
        }

        /// <summary>
        /// Returns null for null or blank text. Digits 0 to 9 form numeric runs and every other
        /// character, punctuation included, forms alphabetic runs, so "AB12C" yields AB, 12 and C.
        /// </summary>
        private static string[] DecomposeAlfaNumricElements(string text, bool useJolly, char jolly)
        {
            if (text == null || text.Trim().Length == 0)
            {
                return null;
            }

            List<string> listElements = new List<string>();

            text = text.Trim();

            int index = 0;
            StringBuilder buffer = new StringBuilder();

            int state = STATE_UNKNOWN;
            int newState = STATE_UNKNOWN;

            while (index < text.Length)
            {
                char ch = text[index];

                // An asterisk never becomes part of a run. It always ends the current run state,
                // so "12*34" yields two numeric runs. With useJolly, the text collected so far is
                // flushed with a trailing jolly ("%" by default).
                if (ch == '*')
                {
                    // With an empty buffer, as for a leading asterisk or two asterisks in a row,
                    // processElement still adds an empty element, so the jolly stands alone: "*AB"
                    // gives "%" and "AB".
                    if (useJolly)
                    {
                        processElement(buffer, listElements, state, false);
                        listElements[listElements.Count - 1] += jolly;
                    }

                    state = STATE_UNKNOWN;
                    index++;

                    continue;
                }

                if (ch >= '0' && ch <= '9')
                {
                    newState = STATE_NUMERIC;
                }
                else
                {
                    newState = STATE_ALPHABETIC;
                }

                // A run is flushed only when the character class changes and something is
                // buffered, so the first character never produces an empty element.
                if (newState != state && buffer.Length > 0)
                {
                    processElement(buffer, listElements, state, false);
                }

                state = newState;
                buffer.Append(ch);
                index++;
            }

            if (buffer.Length > 0)
            {
                processElement(buffer, listElements, state, false);
            }

            return listElements.ToArray();
        }

        /// <summary>
        /// Moves the buffered text into listElements and clears the buffer for the next run. A
        /// numeric run is rewritten from its parsed value cast to int, so a run parsed as 7 is
        /// stored as "7" whatever leading zeros it had; if parsing gives null, the text is kept as
        /// it was.
        /// </summary>
        private static void processElement(StringBuilder buffer, IList<string> listElements, int state, bool replaceAsterisk)
        {
            string element = buffer.ToString();
            buffer.Remove(0, buffer.Length);

            if (state == STATE_NUMERIC)
            {
                double? number = MathUtil.parseDouble(element);

                if (number != null)
                {
                    element = Convert.ToString((int)number);
                }
            }

            if (replaceAsterisk)
            {
                element = element + "%";
            }

            listElements.Add(element);
        }

        public static string getLikeElement(string search)
        {
            return getPatternElement(search, '%');
        }

        public static string getMatcherElement(string search)
        {
            return getPatternElement(search, '*');
        }

        /// <summary>
        /// Returns null for null or blank search. Runs and words are both joined by ",jolly,", with
        /// a leading "jolly," and a trailing ",jolly". For the single element AB12 and '%' this
        /// gives "%,AB,%,12,%", which as a LIKE pattern matches ",,AB,,12,," from
        /// composeSearchElements. An asterisk in the search ends a run with the jolly, so AB* gives
        /// "%,AB%,%".
        /// </summary>
        private static string getPatternElement(string search, char jolly)
        {
            string[] elements = SplitElements(search);

            if (elements == null || elements.Length == 0)
            {
                return null;
            }

            string ch = "," + jolly + ",";

            StringBuilder buffer = new StringBuilder();
            buffer.Append(jolly).Append(",");

            string element = elements[0];
            buffer.Append(ComposeAlfaNumricElements(element, ch, true, jolly));

            for (int index = 1; index < elements.Length; index++)
            {
                element = elements[index];
                buffer.Append(",").Append(jolly).Append(",").Append(ComposeAlfaNumricElements(element, ch, true, jolly));
            }

            buffer.Append(",").Append(jolly);

            return buffer.ToString();
        }
    }
}
