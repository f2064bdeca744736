/*
 * Holds a GPS reading: a status mask, fix quality, GPS time, ppsCounter, satellite count, and
 * latitude, longitude and altitude. Each of the three position values is followed by a CHAR_TYPE
 * string. All of these are tagged for IEncoder at Orders 1 to 11. Two helpers treat statusMask as
 * a bit field and pass the change or the test to BitMaskUtility.
 */
using System;

using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;


namespace GalviNia.message.common {
	


public class GpsSmartMonitor {

	[IEncoder(Order=1, DeviceType=IDeviceType.LONG_TYPE)]
	private int? statusMask;

	[IEncoder(Order=2, DeviceType=IDeviceType.BYTE_TYPE)]
	private int? fixQuality;

	/// <summary>
	/// gpsTime is the only field tagged TIMESERIAL_TYPE. The status mask and the three coordinates
	/// are int? values tagged LONG_TYPE.
	/// </summary>
	[IEncoder(Order=3, DeviceType=IDeviceType.TIMESERIAL_TYPE)]
	private DateTime? gpsTime;

	[IEncoder(Order=4, DeviceType=IDeviceType.ULONG_TYPE)]
	private int? ppsCounter;

	[IEncoder(Order=5, DeviceType=IDeviceType.UINT_TYPE)]
	private int? satNumber;


	[IEncoder(Order=6, DeviceType=IDeviceType.LONG_TYPE)]
	private int? latitude;

	/// <summary>
	/// The direction and unit fields are strings tagged CHAR_TYPE. Each sits in Order straight
	/// after latitude, longitude or altitude in turn.
	/// </summary>
	[IEncoder(Order=7, DeviceType=IDeviceType.CHAR_TYPE)]
	private string latitudeDir;

	[IEncoder(Order=8, DeviceType=IDeviceType.LONG_TYPE)]
	private int? longitude;

	[IEncoder(Order=9, DeviceType=IDeviceType.CHAR_TYPE)]
	private string longitudeDir;


	[IEncoder(Order=10, DeviceType=IDeviceType.LONG_TYPE)]
	private int? altitude;

	[IEncoder(Order=11, DeviceType=IDeviceType.CHAR_TYPE)]
	private string altitudeUnits;

	public virtual int? StatusMask {
        get
        {
            return statusMask;
        }
        set
        {
            this.statusMask = value;
        }
    }


    public virtual int? FixQuality {
        get
        {
            return fixQuality;
        }
        set
        {
            this.fixQuality = value;
        }
    }


    public virtual DateTime? GpsTime {
        get
        {
            return gpsTime;
        }
        set
        {
            this.gpsTime = value;
        }
    }


    public virtual int? PpsCounter {
        get
        {
            return ppsCounter;
        }
        set
        {
            this.ppsCounter = value;
        }
    }


    public virtual int? SatNumber {
        get
        {
            return satNumber;
        }
        set
        {
            this.satNumber = value;
        }
    }


    public virtual int? Latitude {
        get
        {
            return latitude;
        }
        set
        {
            this.latitude = value;
        }
    }


    public virtual string LatitudeDir {
        get
        {
            return latitudeDir;
        }
        set
        {
            this.latitudeDir = value;
        }
    }


    public virtual int? Longitude {
        get
        {
            return longitude;
        }
        set
        {
            this.longitude = value;
        }
    }


    public virtual string LongitudeDir {
        get
        {
            return longitudeDir;
        }
        set
        {
            this.longitudeDir = value;
        }
    }


    public virtual int? Altitude {
        get
        {
            return altitude;
        }
        set
        {
            this.altitude = value;
        }
    }


    public virtual string AltitudeUnits {
        get
        {
            return altitudeUnits;
        }
        set
        {
            this.altitudeUnits = value;
        }
    }


    public virtual void setStatusMaskBit(int bitmask, bool set) {
    	// The explicit cast needs statusMask to be set. If it is null, the cast throws
    	// InvalidOperationException before BitMaskUtility is called. The value setBitSet returns
    	// is written back, so StatusMask shows the change afterwards.
    	int m = (int) this.statusMask;
    	m = BitMaskUtility.setBitSet(bitmask, m, set);
    	this.statusMask = m;
    }
    
    
    public virtual bool isStatusMaskBitSet(int bitmask) {
    	// Reads the mask with the same cast, so a null statusMask throws here too. The test itself
    	// is left to BitMaskUtility.isAlmostOneBitSet.
    	int m = (int) this.statusMask;
    	return BitMaskUtility.isAlmostOneBitSet(bitmask, m);
    }



}

}
