using GalviNia.message;
using GalviNia.message.bin;
using System.Linq;

namespace GalviNia.action.gateway
{
    /// <summary>
    /// Custom csv to class converter, to skip the first row.
    /// </summary>
    class BinFirmwareConverter : HeaderConverter<BinMessage, BinHeader>
    {

        /// <summary>
        /// Derives from HeaderConverter.
        /// </summary>
        internal BinFirmwareConverter()
            : base(typeof(BinHeader))
        {
            // empty ctr
        }

        /// <summary>
        /// Call parent converter, except on the first row.
        /// </summary>
        /// <param name="text">The text to convert.</param>
        /// <param name="row">The row in the table.</param>
        /// <returns>The BinHeader class on all rows but the first, which is null.</returns>
        public override BinHeader convert(string text, int row)
        {
            // Rows at or below 1 stay null, so the first row is never parsed as a header; callers
            // must expect a null result for it.
            BinHeader header = null;
            // The check is row > 1, so row 1 is the first row here; a row numbered 0 would also
            // return null.
            if (row > 1)
            {
                header = base.convert(text, row);
            }
            return header;
        }

    }
}
