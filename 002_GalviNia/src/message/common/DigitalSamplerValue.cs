/*
 * Holds a digital sampler's final value, the value a driver returned and an unconfirmed event
 * counter. All three are excluded under IEncoder and numbered 1 to 3 under IEncoderP. The class
 * meets IElrarexSamplerValue through two read-only properties.
 */
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;


namespace GalviNia.message.common {
public class DigitalSamplerValue : IElrarexSamplerValue {


	[IEncoder(Exclude=true)]
	[IEncoderP(Order=1, DeviceType=IDeviceType.UINT_TYPE)]
	private int? finalValue;

	[IEncoderP(Order=2, DeviceType=IDeviceType.UINT_TYPE)]
	[IEncoder(Exclude=true)]
	private int? driverReturnedValue;


	[IEncoderP(Order=3, DeviceType=IDeviceType.ULONG_TYPE)]
	[IEncoder(Exclude=true)]
	private int? unconfirmedEventCounter;
	

	public virtual int? FinalValue {
        get
        {
            return finalValue;
        }
        set
        {
            this.finalValue = value;
        }
    }

	public virtual int? DriverReturnedValue {
        get
        {
            return driverReturnedValue;
        }
        set
        {
            this.driverReturnedValue = value;
        }
    }

	public virtual int? UnconfirmedEventCounter {
        get
        {
            return unconfirmedEventCounter;
        }
        set
        {
            this.unconfirmedEventCounter = value;
        }
    }


	/// <summary>
	/// The interface value is finalValue, not driverReturnedValue, so setting only
	/// DriverReturnedValue leaves this property null.
	/// </summary>
	public virtual int? ElrarexSamplerValue {
        get
        {
            return finalValue;
        }
    }

	/// <summary>
	/// This is a constant true for this type and does not depend on any field.
	/// </summary>
	public virtual bool ElrarexSamplerCounterValue {
        get
        {
            return true;
        }
    }
	
}

}
