/*
 * A firmware page that carries a list of BinFirmwareDataVal values and always reports the
 * PAGE_DATA kind. It can be built empty for decoding, or from a list of raw long values, each of
 * which is wrapped in its own BinFirmwareDataVal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalviNia.encode.annotation;

namespace GalviNia.message.bin
{
	public class BinFirmwareDataPage : BinFirmwarePage
	{

		/// <summary>
		/// The value count is not stored in this page. It comes from the size field of the
		/// enclosing entry registered under the name binFirmwareAddress.
		/// </summary>
		[ICollectionEncoder(Loop = "binFirmwareAddress.size", Value = typeof(BinFirmwareDataVal))]
		[IEncoder(Order = 1)]
		
		private List<BinFirmwareDataVal> listValues;

        public BinFirmwareDataPage() : base()
        {
            // EMPTY
        }

        public BinFirmwareDataPage(List<long?> listValues) : base()
        {
            // The capacity is presized to the input count, and a null input list throws at this
            // point. Null entries are still wrapped, as values holding null.
            this.listValues = new List<BinFirmwareDataVal>(listValues.Count);
            foreach (long? val in listValues)
            {
                this.listValues.Add(toDataVal(val));
            }
        }

        private BinFirmwareDataVal toDataVal(long? val)
        {
            return new BinFirmwareDataVal(val);
        }
		
        public override int? FirmwarePage
        {
            get
            {
                return PAGE_DATA;
            }
        }

        public virtual List<BinFirmwareDataVal> ListValues
        {
			get
			{
				return listValues;
			}

			set
			{
				listValues = value;
			}
        }

        public override string Content
        {
            get
            {
                string content = null;
                // A null or empty list yields null content rather than text.
                if (listValues != null && listValues.Count > 0)
                {
                    content = listValues.ToString();
                }
                return content;
            }
        }

        /// <summary>
        /// Returns 0 for a null list instead of throwing.
        /// </summary>
        public override int valuesSize()
        {
            int size = 0;
            if (listValues != null)
            {
                size = listValues.Count;
            }
            return size;
        }
	}
}
