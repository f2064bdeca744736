/*
 * A page that holds no values. It reports the PAGE_BLANK kind, renders its content as "0" and has
 * a value count of zero.
 */
namespace GalviNia.message.bin
{
    public class BinFirmwareBlankPage : BinFirmwarePage
	{

        public override int? FirmwarePage
        {
            get
            {
                return PAGE_BLANK;
            }
        }

        public override string Content
        {
            get
            {
                return "0";
            }
        }

        public override int valuesSize()
        {
            return 0;
        }
	}
}
