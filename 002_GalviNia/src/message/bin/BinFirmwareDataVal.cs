/*
 * Wraps one nullable 64-bit firmware value, encoded as an unsigned long. The parameterless
 * constructor leaves it null for a decoder to fill.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.bin
{
	public class BinFirmwareDataVal
	{

		[IEncoder(Order = 1, DeviceType = IDeviceType.ULONG_TYPE)]
		
		private long? val;

        public BinFirmwareDataVal() : base()
        {
            
        }

        public BinFirmwareDataVal(long? val) : base()
        {
            this.val = val;
        }

        public long? Val
        {
			get
			{
				return val;
			}

			set
			{
				val = value;
			}
        }
	}
}
