/*
 * Base for firmware page bodies. Each subclass fixes its kind to one of the codes below and
 * reports its content text and value count.
 */
using GalviNia.encode.annotation;
using GalviNia.message.factory;

namespace GalviNia.message.bin
{
    public abstract class BinFirmwarePage
	{

        public const int PAGE_DATA = 2;
        public const int PAGE_BLANK = 34;

        public abstract int? FirmwarePage
        {
            get;
        }

        public abstract string Content
        {
            get;
        }

        public abstract int valuesSize();
    }
}
