/*
 * Holds one device monitoring snapshot as nullable fields. Each field is paired with a virtual
 * property that only reads or writes it, and one flag is derived from a mask. The attributes on
 * each field give its Order, device type, byte limit or mask reference. Under IEncoder the Orders
 * run 1 to 23, and fields 24 and 25 move to IEncoder16. The fields with IEncoder Orders 17 to 23
 * are excluded under IEncoderP, whose own Order 17 goes to ExternalBatteryVoltage. All fields
 * start null and no setter checks or converts its value, so null means never set or cleared.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;
using GalviNia.message.id;
using System;
namespace GalviNia.message.common
{

	public class MachineMonitor
	{

				/// <summary>
				/// The fields are declared in the same sequence as their Order values, 1 upward,
				/// though only the Order values are carried by the attributes.
				/// </summary>
				[IEncoder(Order = 1, DeviceType = IDeviceType.UINT_TYPE)]
		private int? scadaID = null;
		
		public virtual int? ScadaID
		{
			get{
				return scadaID;
			}
			set{
				this.scadaID = value;
			}
		}




		/// <summary>
		/// Orders 2 and 5 to 10 share TIMESERIAL_TYPE, and all seven are held as DateTime?.
		/// </summary>
		[IEncoder(Order = 2, DeviceType = IDeviceType.TIMESERIAL_TYPE)]
		private DateTime? deviceDateTime = null;	
		
		public virtual DateTime? DeviceDateTime
		{
			get{
				return deviceDateTime;
			}
			set{
				this.deviceDateTime = value;
			}
		}




		[IEncoder(Order = 3, DeviceType = IDeviceType.ULONG_TYPE)]
		private int? systemLifeTime = null;
		
		public virtual int? SystemLifeTime
		{
			get{
				return systemLifeTime;
			}
			set{
				this.systemLifeTime = value;
			}
		}




		[IEncoder(Order = 4, DeviceType = IDeviceType.ULONG_TYPE)]
		private int? unconfirmedEventCounter = null;	
		
		public virtual int? UnconfirmedEventCounter
		{
			get{
				return unconfirmedEventCounter;
			}
			set{
				this.unconfirmedEventCounter = value;
			}
		}




		[IEncoder(Order = 5, DeviceType = IDeviceType.TIMESERIAL_TYPE)]
		private DateTime? lastModbusCommand = null;
		
		public virtual DateTime? LastModbusCommand
		{
			get{
				return lastModbusCommand;
			}
			set{
				this.lastModbusCommand = value;
			}
		}




		[IEncoder(Order = 6, DeviceType = IDeviceType.TIMESERIAL_TYPE)]
		private DateTime? lastScadaContact = null;
		
		public virtual DateTime? LastScadaContact
		{
			get{
				return lastScadaContact;
			}
			set{
				this.lastScadaContact = value;
			}
		}




		[IEncoder(Order = 7, DeviceType = IDeviceType.TIMESERIAL_TYPE)]
		private DateTime? lastListenerOpen = null;
		
		public virtual DateTime? LastListenerOpen
		{
			get{
				return lastListenerOpen;
			}
			set{
				this.lastListenerOpen = value;
			}
		}




		[IEncoder(Order = 8, DeviceType = IDeviceType.TIMESERIAL_TYPE)]
		private DateTime? lastModemRestart = null;	
		
		public virtual DateTime? LastModemRestart
		{
			get{
				return lastModemRestart;
			}
			set{
				this.lastModemRestart = value;
			}
		}




		[IEncoder(Order = 9, DeviceType = IDeviceType.TIMESERIAL_TYPE)]
		private DateTime? lastEventFetch = null;	
		
		public virtual DateTime? LastEventFetch
		{
			get{
				return lastEventFetch;
			}
			set{
				this.lastEventFetch = value;
			}
		}




		[IEncoder(Order = 10, DeviceType = IDeviceType.TIMESERIAL_TYPE)]
		private DateTime? lastEventConfirm = null;
		
		public virtual DateTime? LastEventConfirm
		{
			get{
				return lastEventConfirm;
			}
			set{
				this.lastEventConfirm = value;
			}
		}




		/// <summary>
		/// Orders 11 to 14 are strings with no DeviceType and a MaxByteSize of 24. The setters do
		/// not trim or check length, so a longer value is stored as given.
		/// </summary>
		[IEncoder(Order = 11, MaxByteSize = 24)]
		private string listenerScada = null;
		
		public virtual string ListenerScada
		{
			get{
				return listenerScada;
			}
			set{
				this.listenerScada = value;
			}
		}




		[IEncoder(Order = 12, MaxByteSize = 24)]
		private string listenerMirror = null;
		
		public virtual string ListenerMirror
		{
			get{
				return listenerMirror;
			}
			set{
				this.listenerMirror = value;
			}
		}




		[IEncoder(Order = 13, MaxByteSize = 24)]
		private string socketScada = null;	
		
		public virtual string SocketScada
		{
			get{
				return socketScada;
			}
			set{
				this.socketScada = value;
			}
		}




		[IEncoder(Order = 14, MaxByteSize = 24)]
		private string socketMirror = null;
		
		public virtual string SocketMirror
		{
			get{
				return socketMirror;
			}
			set{
				this.socketMirror = value;
			}
		}




		/// <summary>
		/// DeviceStatusMask names IDeviceStatusMask as its Reference and is the value ModemOn
		/// tests. Changing it through the setter changes what ModemOn returns.
		/// </summary>
		[IEncoder(Order = 15, Reference = typeof(IDeviceStatusMask), DeviceType = IDeviceType.LONG_TYPE)]
		private int? deviceStatusMask = null;
		
		public virtual int? DeviceStatusMask
		{
			get{
				return deviceStatusMask;
			}
			set{
				this.deviceStatusMask = value;
			}
		}




		/// <summary>
		/// ModemStatusMask, ModemStatus and ModemLastError each name, through Reference, the type
		/// that holds their bit or code constants.
		/// </summary>
		[IEncoder(Order = 16, Reference = typeof(IModemMachineMonitorMask), DeviceType = IDeviceType.LONGLONG_TYPE)]
		private int? modemStatusMask = null;
		
		public virtual int? ModemStatusMask
		{
			get{
				return modemStatusMask;
			}
			set{
				this.modemStatusMask = value;
			}
		}




		/// <summary>
		/// From Order 17 through 23 the fields also carry IEncoderP with Exclude = true, while they
		/// keep their place in the IEncoder numbering.
		/// </summary>
		[IEncoder(Order = 17, Reference = typeof(IModemStatus), DeviceType = IDeviceType.UINT_TYPE), IEncoderP(Exclude = true)]
		private int? modemStatus = null;
		
		public virtual int? ModemStatus
		{
			get{
				return modemStatus;
			}
			set{
				this.modemStatus = value;
			}
		}




		[IEncoder(Order = 18, Reference = typeof(IModemErrorCode), DeviceType = IDeviceType.LONG_TYPE), IEncoderP(Exclude = true)]
		private int? modemLastError = null;
		
		public virtual int? ModemLastError
		{
			get{
				return modemLastError;
			}
			set{
				this.modemLastError = value;
			}
		}




		[IEncoder(Order = 19, DeviceType = IDeviceType.UINT_TYPE), IEncoderP(Exclude = true)]
		private int? pendingMeasures = null;	
		
		public virtual int? PendingMeasures
		{
			get{
				return pendingMeasures;
			}
			set{
				this.pendingMeasures = value;
			}
		}




		[IEncoder(Order = 20, DeviceType = IDeviceType.UINT_TYPE), IEncoderP(Exclude = true)]
		private int? multiPreventRestartCounter = null;
		
		public virtual int? MultiPreventRestartCounter
		{
			get{
				return multiPreventRestartCounter;
			}
			set{
				this.multiPreventRestartCounter = value;
			}
		}
		
		
		/// <summary>
		/// True only when deviceStatusMask is non-null and BitMaskUtility.areBitsSet reports
		/// DEVICE_STATUS_MODEM_ON within it. The null check comes first, so the (int) cast never
		/// runs on a null mask, and a null mask yields false. The property has no field and no
		/// setter.
		/// </summary>
		public virtual bool ModemOn
		{
			get{
				return (this.deviceStatusMask!=null && TorneLor.utility.BitMaskUtility.areBitsSet(IDeviceStatusMask.DEVICE_STATUS_MODEM_ON, (int)this.deviceStatusMask));
			}
		}




		/// <summary>
		/// The two phone numbers, Orders 21 and 22, allow at most 16 bytes, fewer than the 24
		/// allowed for the listener and socket strings.
		/// </summary>
		[IEncoder(Order = 21, MaxByteSize = 16), IEncoderP(Exclude = true)]
		private string smscPhoneNumber = null;	
		

		public virtual string SmscPhoneNumber
		{
			get{
				return smscPhoneNumber;
			}
			set{
				this.smscPhoneNumber = value;
			}
		}




		[IEncoder(Order = 22, MaxByteSize = 16), IEncoderP(Exclude = true)]
		private string sapPhoneNumber = null;
		
		public virtual string SapPhoneNumber
		{
			get{
				return sapPhoneNumber;
			}
			set{
				this.sapPhoneNumber = value;
			}
		}




		/// <summary>
		/// RconRegister and the two IEncoder16 fields set Blow = false; the other fields here leave
		/// it unset.
		/// </summary>
		[IEncoder(Order = 23, Blow = false, DeviceType = IDeviceType.ULONG_TYPE), IEncoderP(Exclude = true)]
		private int? rconRegister = null;	
		
		public virtual int? RconRegister
		{
			get{
				return rconRegister;
			}
			set{
				this.rconRegister = value;
			}
		}




		/// <summary>
		/// ChargingCurrent and ExternalVoltage are excluded from IEncoder and take Orders 24 and 25
		/// under IEncoder16, continuing the IEncoder numbering that stops at 23.
		/// </summary>
		[IEncoder(Exclude = true), IEncoder16(Order = 24, Blow = false, DeviceType = IDeviceType.UINT_TYPE)]
		private int? chargingCurrent = null;
		
		public virtual int? ChargingCurrent
		{
			get{
				return chargingCurrent;
			}
			set{
				this.chargingCurrent = value;
			}
		}




		[IEncoder(Exclude = true), IEncoder16(Order = 25, Blow = false, DeviceType = IDeviceType.UINT_TYPE)]
		private int? externalVoltage = null;
		
		public virtual int? ExternalVoltage
		{
			get{
				return externalVoltage;
			}
			set{
				this.externalVoltage = value;
			}
		}




		/// <summary>
		/// ExternalBatteryVoltage is excluded from IEncoder but takes Order 17 under IEncoderP.
		/// That is the same number ModemStatus holds under IEncoder, and IEncoderP excludes
		/// ModemStatus.
		/// </summary>
		[IEncoder(Exclude = true), IEncoderP(Order = 17, DeviceType = IDeviceType.LONG_TYPE)]
		private int? externalBatteryVoltage = null;	
		
		public virtual int? ExternalBatteryVoltage
		{
			get{
				return externalBatteryVoltage;
			}
			set{
				this.externalBatteryVoltage = value;
			}
		}



	}
}
