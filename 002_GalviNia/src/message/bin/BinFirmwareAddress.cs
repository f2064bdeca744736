/*
 * Describes one firmware address entry: a page kind code, a value count, a 64-bit address and the
 * page body itself. The page is encoded with BinFirmwarePageFactory keyed on firmwarePage, so the
 * Page setter keeps that code equal to the page's own kind. The variable name binFirmwareAddress
 * lets a nested data page use this entry's size as its value count. Content, AddressAsText and
 * ToString render the entry as text in different forms.
 */
using System;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.factory;
using GalviNia.utility;
using TorneLor.utility;

namespace GalviNia.message.bin
{

    [IVariableEncoder(Name="binFirmwareAddress")]
	public class BinFirmwareAddress
	{

		[IEncoder(Order = 1, DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? firmwarePage;
		/// <summary>
		/// Number of values in a data page. BinFirmwareDataPage reads it through
		/// binFirmwareAddress.size to know how many values to loop over.
		/// </summary>
		[IEncoder(Order = 2, DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? size;
		[IEncoder(Order = 3, DeviceType = IDeviceType.ULONG_TYPE)]
		
		private long? address;
		[IEncoder(Order = 4)]
		[IClassEncoder(FactoryKey = "firmwarePage", Factory = typeof(BinFirmwarePageFactory))]
				
		private BinFirmwarePage page;

        /// <summary>
        /// Joins the page code, size and address in braces, then appends the page's own Content.
        /// The null-conditional keeps a missing page from throwing here.
        /// </summary>
        public virtual string Content
        {
            get
            {
                AStringBuilder sb = new AStringBuilder();
                sb.Append("{").Append(firmwarePage);
                sb.Append(", ").Append(size);
                sb.Append(", ").Append(address);
                sb.Append("}-").Append(page?.Content);
                return sb.ToString();
            }
        }

        public virtual string AddressAsText
        {
            get
            {
                AStringBuilder sb = new AStringBuilder();
                sb.Append("0x");
                // Formats the address as unpadded uppercase hex, so 4096 becomes 0x1000. A missing
                // address prints as 0x0.
                if (address != null)
                {
                    sb.Append(String.Format("{0:X}", address.Value));
                } else
                {
                    sb.Append("0");
                }
                if (page == null)
                {
                    sb.Append("!EMPTY PAGE!");
                } else
                {
                    // The kind is read from the page object, not from the firmwarePage field.
                    // Since each page class returns a fixed constant, the text follows the actual
                    // page class.
                    if (page.FirmwarePage == BinFirmwarePage.PAGE_BLANK)
                    {
                        sb.Append("*BLANK PAGE*");
                    } else if (page.FirmwarePage == BinFirmwarePage.PAGE_DATA)
                    {
                        // The cast relies on PAGE_DATA being the kind reported by
                        // BinFirmwareDataPage.
                        BinFirmwareDataPage dataPage = (BinFirmwareDataPage)page;
                        sb.Append("*DATA PAGE #").Append(dataPage.FirmwarePage).Append(" [").Append(dataPage.ListValues).Append("])");
                    } else
                    {
                        sb.Append("!UNRECOGNIZED PAGE!");
                    }
                }
                return sb.ToString();
            }
        }
		
        public virtual int? FirmwarePage
        {
			get
			{
				return firmwarePage;
			}

			set
			{
				firmwarePage = value;
			}
        }

        public virtual int? Size
        {
			get
			{
				return size;
			}

			set
			{
				size = value;
			}
        }

        public virtual long? Address
        {
			get
			{
				return address;
			}

			set
			{
				address = value;
			}
        }

        public virtual BinFirmwarePage Page
        {
			get
			{
				return page;
			}

			set
			{
				// Keeps firmwarePage equal to the new page's kind so the factory key matches the
				// page class. Assigning null leaves the previous code in place.
				page = value;
                if (value != null)
                {
                    this.firmwarePage = value.FirmwarePage;
                }
			}
        }

        /// <summary>
        /// Uses the same hex prefix as AddressAsText, followed by a space. A data page is
        /// summarised by its value count: address 255 with four values gives 0xFF *DATA PAGE (4
        /// values)*.
        /// </summary>
        public override string ToString()
        {
            AStringBuilder sb = new AStringBuilder();
            sb.Append("0x");
            if (address != null)
            {
                sb.Append(String.Format("{0:X}", address.Value));
            } else
            {
                sb.Append("0");
            }
            sb.Append(" ");
            if (page == null)
            {
                sb.Append("!EMPTY PAGE!");
            } else
            {
                if (page.FirmwarePage == BinFirmwarePage.PAGE_BLANK)
                {
                    sb.Append("*BLANK PAGE*");
                } else if (page.FirmwarePage == BinFirmwarePage.PAGE_DATA)
                {
                    int count = page.valuesSize();
                    sb.Append("*DATA PAGE (").Append(count).Append(" values)*");
                } else
                {
                    sb.Append("!UNRECOGNIZED PAGE!");
                }
            }
            return sb.ToString();
        }
	}
}
