/*
 * Holds four nullable integers for event timing and SMS retry settings. Each is tagged for
 * IEncoder with DeviceType UINT_TYPE and an Order from 1 to 4. There is no logic beyond the
 * properties, and a field stays null until a caller assigns it.
 */
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;


namespace GalviNia.message.common {
public class DeviceConfigurationEvent {

	/// <summary>
	/// The Order numbers here set the sequence handed to IEncoder. The properties below are
	/// declared in a different order, which does not change those numbers.
	/// </summary>
	[IEncoder(Order=1,DeviceType=IDeviceType.UINT_TYPE)]
	private int? rangeEventMinInterval;

	[IEncoder(Order=2,DeviceType=IDeviceType.UINT_TYPE)]
	private int? rangeEventMinDuration;

	[IEncoder(Order=3,DeviceType=IDeviceType.UINT_TYPE)]
	private int? eventSmsMaxRetryNumber;

	[IEncoder(Order=4,DeviceType=IDeviceType.UINT_TYPE)]
	private int? eventSmsSendErrorRetryInterval;

	public virtual int? RangeEventMinInterval {
        get
        {
            return rangeEventMinInterval;
        }
        set
        {
            this.rangeEventMinInterval = value;
        }
    }


    public virtual int? EventSmsMaxRetryNumber {
        get
        {
            return eventSmsMaxRetryNumber;
        }
        set
        {
            this.eventSmsMaxRetryNumber = value;
        }
    }


    public virtual int? EventSmsSendErrorRetryInterval {
        get
        {
            return eventSmsSendErrorRetryInterval;
        }
        set
        {
            this.eventSmsSendErrorRetryInterval = value;
        }
    }


    public virtual int? RangeEventMinDuration {
        get
        {
            return rangeEventMinDuration;
        }
        set
        {
            this.rangeEventMinDuration = value;
        }
    }

    }

}
