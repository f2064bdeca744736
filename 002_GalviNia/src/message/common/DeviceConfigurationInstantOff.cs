/*
 * Holds eight nullable integers for an instant-off setup: a flags value and several sample counts
 * and delays, with no behaviour beyond property access. The attributes split the fields into two
 * groups. Orders 1 to 6 are numbered under IEncoder and marked Exclude under IEncoderP. Orders 7
 * and 8 are marked Exclude under IEncoder and numbered under IEncoder16 instead, both with
 * Blow=false.
 */
using System;

using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;


namespace GalviNia.message.common {
	



public class DeviceConfigurationInstantOff {

	/// <summary>
	/// flags is the only field with a Reference, which points at IConfigurationInstantOffMask. It
	/// is also the only field using INT8_TYPE rather than BYTE_TYPE or INT_TYPE.
	/// </summary>
	[IEncoderP(Exclude=true)]
	[IEncoder(Order=1, Reference=typeof(IConfigurationInstantOffMask), DeviceType=IDeviceType.INT8_TYPE)]
	private int? flags;


	/// <summary>
	/// The sub-sampling fields and the switch-off edge delay use BYTE_TYPE, while the delay and
	/// length at Orders 5 and 6 use INT_TYPE.
	/// </summary>
	[IEncoder(Order=2, DeviceType=IDeviceType.BYTE_TYPE)]
	[IEncoderP(Exclude=true)]
	private int? subSamplingStartSample;

	[IEncoder(Order=3, DeviceType=IDeviceType.BYTE_TYPE)]
	[IEncoderP(Exclude=true)]
	private int? subSamplingSamplesCount;


	[IEncoderP(Exclude=true)]
	[IEncoder(Order=4, DeviceType=IDeviceType.BYTE_TYPE)]
	private int? switchOffEdgeToSampleDelay;

	[IEncoderP(Exclude=true)]
	[IEncoder(Order=5, DeviceType=IDeviceType.INT_TYPE)]
	private int? switchOffSampleDelay;

	[IEncoderP(Exclude=true)]
	[IEncoder(Order=6, DeviceType=IDeviceType.INT_TYPE)]
	private int? sampleLength;

	/// <summary>
	/// The IEncoder and IEncoder16 attributes here share Order 7 and Blow=false, and only the
	/// IEncoder one carries Exclude. The next field repeats this pattern at Order 8, and neither
	/// field has an IEncoderP attribute.
	/// </summary>
	[IEncoder(Order=7, DeviceType=IDeviceType.BYTE_TYPE, Blow=false, Exclude=true)]
	[IEncoder16(Order=7, DeviceType=IDeviceType.BYTE_TYPE, Blow=false)]
	private int? inversePcrDelay;


	[IEncoder(Order=8, DeviceType=IDeviceType.BYTE_TYPE, Blow=false, Exclude=true)]
	[IEncoder16(Order=8, DeviceType=IDeviceType.BYTE_TYPE, Blow=false)]
	private int? measureSampleDelay;

	/// <summary>
	/// The properties only read and write the matching fields, and a value set through them is
	/// stored unchanged.
	/// </summary>
	public virtual int? Flags {
        get
        {
            return flags;
        }
        set
        {
            this.flags = value;
        }
    }


    public virtual int? SubSamplingStartSample {
        get
        {
            return subSamplingStartSample;
        }
        set
        {
            this.subSamplingStartSample = value;
        }
    }


    public virtual int? SubSamplingSamplesCount {
        get
        {
            return subSamplingSamplesCount;
        }
        set
        {
            this.subSamplingSamplesCount = value;
        }
    }


    public virtual int? SwitchOffEdgeToSampleDelay {
        get
        {
            return switchOffEdgeToSampleDelay;
        }
        set
        {
            this.switchOffEdgeToSampleDelay = value;
        }
    }


    public virtual int? SampleLength {
        get
        {
            return sampleLength;
        }
        set
        {
            this.sampleLength = value;
        }
    }


    public virtual int? SwitchOffSampleDelay {
        get
        {
            return switchOffSampleDelay;
        }
        set
        {
            this.switchOffSampleDelay = value;
        }
    }


    public virtual int? InversePcrDelay {
        get
        {
            return inversePcrDelay;
        }
        set
        {
            this.inversePcrDelay = value;
        }
    }


    public virtual int? MeasureSampleDelay {
        get
        {
            return measureSampleDelay;
        }
        set
        {
            this.measureSampleDelay = value;
        }
    }

}

}
