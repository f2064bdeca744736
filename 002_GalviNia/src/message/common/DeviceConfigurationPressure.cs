/*
 * Holds communication identifiers, listener settings, operator codes and external battery values
 * for a pressure configuration, with no logic beyond property access. The attributes split the
 * fields into two runs. Orders 1 to 4 are four UINT_TYPE identifiers given under IEncoder alone.
 * Orders 5 to 15 are marked Exclude under IEncoder and numbered under IEncoderP. That second run
 * mixes integer fields with strings that carry MaxByteSize=8 and no DeviceType.
 */
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;


namespace GalviNia.message.common {
public class DeviceConfigurationPressure {

	/// <summary>
	/// These first four fields have no IEncoderP attribute, so the IEncoderP numbering in this
	/// class begins at 5.
	/// </summary>
	[IEncoder(Order=1, DeviceType=IDeviceType.UINT_TYPE)]
	private int? communicationDeviceID;

	[IEncoder(Order=2, DeviceType=IDeviceType.UINT_TYPE)]
	private int? communicationBatteryID;

	[IEncoder(Order=3, DeviceType=IDeviceType.UINT_TYPE)]
	private int? communicationGsmCSQID;

	[IEncoder(Order=4, DeviceType=IDeviceType.UINT_TYPE)]
	private int? communicationGsmDbmID;

	/// <summary>
	/// samplingInterval is the only field here tagged ULONG_TYPE; every other integer field uses
	/// UINT_TYPE.
	/// </summary>
	[IEncoder(Exclude=true)]
	[IEncoderP(Order=5, DeviceType=IDeviceType.ULONG_TYPE)]
	private int? samplingInterval;

	/// <summary>
	/// The four listener fields at Orders 6 to 9 are plain int? values. Nothing in this class
	/// checks a port range or a mode value before storing them.
	/// </summary>
	[IEncoder(Exclude=true)]
	[IEncoderP(Order=6, DeviceType=IDeviceType.UINT_TYPE)]
	private int? listenerMode;

	[IEncoder(Exclude=true)]
	[IEncoderP(Order=7, DeviceType=IDeviceType.UINT_TYPE)]
	private int? listenerServerPort;

	[IEncoder(Exclude=true)]
	[IEncoderP(Order=8, DeviceType=IDeviceType.UINT_TYPE)]
	private int? listenerMirrorPort;

	[IEncoder(Exclude=true)]
	[IEncoderP(Order=9, DeviceType=IDeviceType.UINT_TYPE)]
	private int? listenerPowerSafeMode;

	/// <summary>
	/// The operator code strings at Orders 10, 11, 12 and 14 each carry MaxByteSize=8. Their
	/// setters do not trim or check length, so a longer string is stored exactly as given.
	/// </summary>
	[IEncoder(Exclude=true)]
	[IEncoderP(Order=10, MaxByteSize=8)]
	private string operatorCodeBattery;

	[IEncoder(Exclude=true)]
	[IEncoderP(Order=11, MaxByteSize=8)]
	private string operatorCodeGsmCSQ;

	[IEncoder(Exclude=true)]
	[IEncoderP(Order=12, MaxByteSize=8)]
	private string operatorCodeGsmDBM;

	/// <summary>
	/// The external battery fields come last, at Orders 13 to 15. Order 13 is an integer placed
	/// between the string codes at 12 and 14.
	/// </summary>
	[IEncoder(Exclude=true)]
	[IEncoderP(Order=13, DeviceType=IDeviceType.UINT_TYPE)]
	private int? communicationExternalBatteryID;

	[IEncoder(Exclude=true)]
	[IEncoderP(Order=14, MaxByteSize=8)]
	private string operatorCodeExternalBattery;

	[IEncoder(Exclude=true)]
	[IEncoderP(Order=15, DeviceType=IDeviceType.UINT_TYPE)]
	private int? externalBatteryScale;

	/// <summary>
	/// These properties only read and write the matching fields. A null int? or string set through
	/// them is stored unchanged.
	/// </summary>
	public virtual int? CommunicationDeviceID {
        get
        {
            return communicationDeviceID;
        }
        set
        {
            this.communicationDeviceID = value;
        }
    }


    public virtual int? CommunicationBatteryID {
        get
        {
            return communicationBatteryID;
        }
        set
        {
            this.communicationBatteryID = value;
        }
    }


    public virtual int? CommunicationGsmCSQID {
        get
        {
            return communicationGsmCSQID;
        }
        set
        {
            this.communicationGsmCSQID = value;
        }
    }


    public virtual int? CommunicationGsmDbmID {
        get
        {
            return communicationGsmDbmID;
        }
        set
        {
            this.communicationGsmDbmID = value;
        }
    }


    public virtual int? SamplingInterval {
        get
        {
            return samplingInterval;
        }
        set
        {
            this.samplingInterval = value;
        }
    }


    public virtual int? ListenerMode {
        get
        {
            return listenerMode;
        }
        set
        {
            this.listenerMode = value;
        }
    }


    public virtual int? ListenerServerPort {
        get
        {
            return listenerServerPort;
        }
        set
        {
            this.listenerServerPort = value;
        }
    }


    public virtual int? ListenerMirrorPort {
        get
        {
            return listenerMirrorPort;
        }
        set
        {
            this.listenerMirrorPort = value;
        }
    }


    public virtual int? ListenerPowerSafeMode {
        get
        {
            return listenerPowerSafeMode;
        }
        set
        {
            this.listenerPowerSafeMode = value;
        }
    }


    public virtual string OperatorCodeBattery {
        get
        {
            return operatorCodeBattery;
        }
        set
        {
            this.operatorCodeBattery = value;
        }
    }


    public virtual string OperatorCodeGsmCSQ {
        get
        {
            return operatorCodeGsmCSQ;
        }
        set
        {
            this.operatorCodeGsmCSQ = value;
        }
    }


    public virtual string OperatorCodeGsmDBM {
        get
        {
            return operatorCodeGsmDBM;
        }
        set
        {
            this.operatorCodeGsmDBM = value;
        }
    }


    public virtual int? CommunicationExternalBatteryID {
        get
        {
            return communicationExternalBatteryID;
        }
        set
        {
            this.communicationExternalBatteryID = value;
        }
    }


    public virtual string OperatorCodeExternalBattery {
        get
        {
            return operatorCodeExternalBattery;
        }
        set
        {
            this.operatorCodeExternalBattery = value;
        }
    }


    public virtual int? ExternalBatteryScale {
        get
        {
            return externalBatteryScale;
        }
        set
        {
            this.externalBatteryScale = value;
        }
    }

}

}
