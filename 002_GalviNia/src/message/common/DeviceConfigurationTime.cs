/*
 * Holds a server time and a device time as nullable integers, both tagged for IEncoder as
 * LONG_TYPE at Orders 1 and 2. The properties only get and set them, and no DateTime conversion
 * happens here.
 */
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;


namespace GalviNia.message.common {
public class DeviceConfigurationTime {

	[IEncoder(Order=1, DeviceType=IDeviceType.LONG_TYPE)]
	private int? serverTime;

	[IEncoder(Order=2, DeviceType=IDeviceType.LONG_TYPE)]
	private int? deviceTime;

	public virtual int? ServerTime {
        get
        {
            return serverTime;
        }
        set
        {
            this.serverTime = value;
        }
    }


    public virtual int? DeviceTime {
        get
        {
            return deviceTime;
        }
        set
        {
            this.deviceTime = value;
        }
    }

}

}
