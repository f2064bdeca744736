/*
 * Holds four nullable integers for power settings: a usage mask, two SMS alarm delays and a daily
 * SMS limit. Each is tagged for IEncoder as UINT_TYPE with Orders 1 to 4, and the properties only
 * get and set the fields.
 */
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;


namespace GalviNia.message.common {
public class DeviceConfigurationPower {

	/// <summary>
	/// powerUsageMask is a plain int? here, and this class defines no bit helpers for it.
	/// </summary>
	[IEncoder(Order=1, DeviceType=IDeviceType.UINT_TYPE)]
	private int? powerUsageMask;

	[IEncoder(Order=2, DeviceType=IDeviceType.UINT_TYPE)]
	private int? blackoutSmsAlarmDelay;

	[IEncoder(Order=3, DeviceType=IDeviceType.UINT_TYPE)]
	private int? reenterSmsAlarmDelay;

	[IEncoder(Order=4, DeviceType=IDeviceType.UINT_TYPE)]
	private int? maxPowerSmsPerDay;

	public virtual int? PowerUsageMask {
        get
        {
            return powerUsageMask;
        }
        set
        {
            this.powerUsageMask = value;
        }
    }


    public virtual int? BlackoutSmsAlarmDelay {
        get
        {
            return blackoutSmsAlarmDelay;
        }
        set
        {
            this.blackoutSmsAlarmDelay = value;
        }
    }


    public virtual int? ReenterSmsAlarmDelay {
        get
        {
            return reenterSmsAlarmDelay;
        }
        set
        {
            this.reenterSmsAlarmDelay = value;
        }
    }


    public virtual int? MaxPowerSmsPerDay {
        get
        {
            return maxPowerSmsPerDay;
        }
        set
        {
            this.maxPowerSmsPerDay = value;
        }
    }



}

}
