/*
 * Wraps a DigitalSamplerValue together with a flags bitmask and a value mask, and exposes that
 * value through IElrarexSamplerMonitor. All three fields are excluded under IEncoder and numbered
 * 1 to 3 under IEncoderP.
 */
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;


namespace GalviNia.message.common {
public class DigitalSamplerMonitor : IElrarexSamplerMonitor {

	/// <summary>
	/// samplerValueMask and samplerValue name each other through the MaskOf and Mask strings, which
	/// must keep matching the field names.
	/// </summary>
	[IEncoder(Exclude=true)]
	[IEncoderP(Order=2, MaskOf="samplerValue", DeviceType=IDeviceType.LONG_TYPE)]
	private int? samplerValueMask;

	[IEncoderP(Order=1, DeviceType=IDeviceType.LONG_TYPE)]
	[IEncoder(Exclude=true)]
	private int? flagsBitmask;

	[IClassEncoder(Mask="samplerValueMask")]
	[IEncoderP(Order=3)]
	[IEncoder(Exclude=true)]
	private DigitalSamplerValue samplerValue;

	public virtual DigitalSamplerValue SamplerValue {
        get
        {
            return samplerValue;
        }
        set
        {
            this.samplerValue = value;
        }
    }

	public int? SamplerValueMask {
        get
        {
            return samplerValueMask;
        }
        set
        {
            this.samplerValueMask = value;
        }
    }


	/// <summary>
	/// A read-only view of the same object as SamplerValue, typed as the interface. It returns null
	/// when no value is set.
	/// </summary>
	public IElrarexSamplerValue ElrarexSamplerValue {
        get
        {
            return samplerValue;
        }
    }

	public int? FlagsBitmask {
        get
        {
            return flagsBitmask;
        }
        set
        {
            this.flagsBitmask = value;
        }
    }

}

}
