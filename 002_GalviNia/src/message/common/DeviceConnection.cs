/*
 * Holds the values for reaching a device: an identifier, MAC value, phone, hostname and port, a
 * connection mode and a timeout, plus firmware and class values. The constructor starts
 * connectionMode at CONNECTION_MODE_CONNECT. hasData reports whether any usable contact route is
 * filled in, and ToString lists only the identifying values that are set. Orders 1 to 7 are given
 * under IEncoder, while firmwareVersion and deviceClass are excluded there and numbered 8 and 9
 * under IEncoderP.
 */
using System;

using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;


namespace GalviNia.message.common {
	



public class DeviceConnection {

	/// <summary>
	/// Within this class only CONNECTION_MODE_CONNECT is used, as the constructor default.
	/// </summary>
	public const int CONNECTION_MODE_CONNECT = 0;
	public const int CONNECTION_MODE_LISTENER = 1;

	[IEncoder(Order=1, DeviceType=IDeviceType.UINT_TYPE)]
	private int? deviceID;

	[IEncoder(Order=2, DeviceType=IDeviceType.UINT_TYPE)]
	private int? macAddress;

	/// <summary>
	/// phone and hostname are strings with MaxByteSize 16 and 64 under IEncoder. Their setters do
	/// not check length.
	/// </summary>
	[IEncoder(Order=3, MaxByteSize=16)]
	private string phone;

	[IEncoder(Order=4, MaxByteSize=64)]
	private string hostname;

	[IEncoder(Order=5, DeviceType=IDeviceType.UINT_TYPE)]
	private int? port;

	[IEncoder(Order=6, DeviceType=IDeviceType.UINT_TYPE)]
	private int? connectionMode;

	[IEncoder(Order=7, DeviceType=IDeviceType.UINT_TYPE)]
	private int? timeout;

	[IEncoder(Exclude=true)]
	[IEncoderP(Order=8, DeviceType=IDeviceType.UINT_TYPE)]
	private int? firmwareVersion;

	[IEncoderP(Order=9, DeviceType=IDeviceType.UINT_TYPE)]
	[IEncoder(Exclude=true)]
	private int? deviceClass;


	/// <summary>
	/// Starting connectionMode at 0 gives a new object a mode even if the setter is never called;
	/// every other field starts null.
	/// </summary>
	public DeviceConnection() {
		this.connectionMode = CONNECTION_MODE_CONNECT;
	}

	public virtual int? MacAddress {
        get
        {
            return macAddress;
        }
        set
        {
            this.macAddress = value;
        }
    }


    public virtual int? DeviceID {
        get
        {
            return deviceID;
        }
        set
        {
            this.deviceID = value;
        }
    }


    public virtual string Phone {
        get
        {
            return phone;
        }
        set
        {
            this.phone = value;
        }
    }


    public virtual string Hostname {
        get
        {
            return hostname;
        }
        set
        {
            this.hostname = value;
        }
    }


    public virtual int? Port {
        get
        {
            return port;
        }
        set
        {
            this.port = value;
        }
    }


    public virtual int? ConnectionMode {
        get
        {
            return connectionMode;
        }
        set
        {
            this.connectionMode = value;
        }
    }


    public virtual int? Timeout {
        get
        {
            return timeout;
        }
        set
        {
            this.timeout = value;
        }
    }


    public virtual int? FirmwareVersion {
        get
        {
            return firmwareVersion;
        }
        set
        {
            this.firmwareVersion = value;
        }
    }


    public virtual int? DeviceClass {
        get
        {
            return deviceClass;
        }
        set
        {
            this.deviceClass = value;
        }
    }



	public virtual bool hasData() {
		// Returns true as soon as one of three tests passes: deviceID above 0, a non-empty phone,
		// or a non-empty hostname together with a port above 0. For example, with deviceID null,
		// phone empty, hostname set and port 0, all three tests fail and the result is false.
		// macAddress, mode and timeout play no part.
		if( !(this.deviceID != null && this.deviceID>0) ) {
			if( !(phone != null && phone.Length>0) ) {
				if( !(hostname != null && hostname.Length>0 && port!=null && port>0 )) {
					return false;
				}
			}
		}
		return true;
	}

	public override String ToString() {
		AStringBuilder builder = new AStringBuilder("(DeviceConnection)");
		// Each part is appended only when its value is non-null and either positive or non-empty.
		// With only deviceID 5 set, the text holds the type prefix and an id part and nothing
		// more. connectionMode, timeout, firmwareVersion and deviceClass are never printed.
		if(this.deviceID != null && this.deviceID>0) {
			builder.Append(" id (").Append(deviceID).Append(")");
		}

		if(this.macAddress != null && this.macAddress>0) {
			builder.Append(" mac (").Append(macAddress).Append(")");
		}

		if(this.phone != null && this.phone.Length>0) {
			builder.Append(" phone (").Append(phone).Append(")");
		}        

		if(this.hostname != null && this.hostname.Length>0) {
			builder.Append(" hostname (").Append(hostname).Append(")");
		}

		if(this.port != null && this.port>0) {
			builder.Append(" port (").Append(port).Append(")");
		}
		return builder.ToString();
	}        
}

}
