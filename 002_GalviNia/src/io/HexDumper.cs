using TorneLor.utility;
using System;
namespace GalviNia.io
{
    /// <summary>
    /// Utility class to dump a string as a sequence of two-digit hex values.
    /// </summary>
    public class HexDumper
    {

        /// <summary>
        /// Data to be converted to hex.
        /// </summary>
        public static string DataHex { get; set; }

        public HexDumper(String data)
        {
        }

        /// <summary>
        /// Reads the static DataHex, not anything given to the constructor; null gives an empty
        /// string. Each character keeps only its low byte, so "AB" gives "4142".
        /// </summary>
        public static String ToString()
        {
            if (DataHex == null)
                return "";

            AStringBuilder sb = new AStringBuilder();
            int targetcount = DataHex.Length;

            for (int i = 0; i < targetcount; i++)
            {
                // Works per UTF-16 index, so a surrogate pair yields two entries, the first from
                // the full code point.
                int hexdata = Char.IsLowSurrogate(DataHex, i) ? DataHex[i] : Char.ConvertToUtf32(DataHex, i);
                sb.Append(String.Format("{0:x2}", hexdata & 0xff));
            }

            return sb.ToString();
        }
    }
}
