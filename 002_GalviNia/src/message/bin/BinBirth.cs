/*
 * Models the birth message a device sends, with operation ID 100: nine fields numbered for
 * IEncoder, plus two sync flags and a version that both encoder attributes exclude. The
 * constructor sets version to VERSION_ELRAREX_2 and sets device ID, MAC address and firmware to 0,
 * so those start non-null while the other encoded fields start null. blow delegates to
 * ClassUtility.blow and, when SyncDeviceTime is set, then stamps senderTime with the local clock.
 * getDeviceResponse wraps the device instance and this message's header in a DeviceBirth. Equality
 * and hashing rest on deviceID and macAddress alone.
 */
using System;
using GalviNia.action;
using GalviNia.action.device;
using GalviNia.device;
using GalviNia.message;
using GalviNia.message.id;
using TorneLor.utility;
using GalviNia.utility;
using GalviNia.message.mask;
using GalviNia.encode;
using GalviNia.encode.annotation;

namespace GalviNia.message.bin
{

    /// <summary>
    /// This class represent the birth message sent from a device
    /// </summary>
    public class BinBirth : BinMessage, IDeviceIdentity
	{

        /// <summary>
        /// define version 1 (INTERNAL)
        /// </summary>
        public const int VERSION_ELRAREX_1 = 1;
		/// <summary>
		/// define version 2 (INTERNAL) </summary>
		public const int VERSION_ELRAREX_2 = 2;
		
        [IEncoder(Order = 1, DeviceType = IDeviceType.UINT_TYPE)]
        private Nullable<int> deviceID;
        /// <summary>
        /// The field is an int?, while its DeviceType is ULONG_TYPE.
        /// </summary>
        [IEncoder(Order = 2, DeviceType = IDeviceType.ULONG_TYPE)]
			private Nullable<int> macAddress;
        [IEncoder(Order = 3, DeviceType = IDeviceType.UINT_TYPE)]
			private Nullable<int> firmwareVersion;
        /// <summary>
        /// senderTime and every field after it set Blow = false; this one also sets Now = true.
        /// </summary>
        [IEncoder(Order = 4, Blow = false, Now = true, DeviceType = IDeviceType.DATETIME_TYPE)]
			private Nullable<DateTime> senderTime;
        [IEncoder(Order = 5, Blow = false, Exclude = false, DeviceType = IDeviceType.LONG_TYPE)]
			private Nullable<int> localTimeOffset;
        /// <summary>
        /// Explicitly starts null, as do deviceClassMask and deviceCustomization, and each links to
        /// its own lookup type through Reference.
        /// </summary>
        [IEncoder(Order = 6, Blow = false, Reference = typeof(IDeviceClass), Exclude = false, DeviceType = IDeviceType.LONG_TYPE)]
        private Nullable<int> deviceClass = null;
        [IEncoder(Order = 7, Blow = false, Reference = typeof(IDeviceClassMask), Exclude = false, DeviceType = IDeviceType.LONG_TYPE)]
            private Nullable<int> deviceClassMask = null;
        [IEncoder(Order = 8, Blow = false, Reference = typeof(IDeviceCustomization), Exclude = false, DeviceType = IDeviceType.LONG_TYPE)]
            private Nullable<int> deviceCustomization = null;
        [IEncoder(Order = 9, Blow = false, Exclude = false, DeviceType = IDeviceType.LONG_TYPE)]
        private Nullable<int> boardRevision;
        /// <summary>
        /// The two sync flags and version are excluded under both IEncoder and IEncoderP;
        /// syncDeviceTime is read by blow.
        /// </summary>
        [IEncoder(Exclude = true),
         IEncoderP(Exclude = true)]
			private bool syncDeviceTime;
        [IEncoder(Exclude = true),
         IEncoderP(Exclude = true)]
			private bool syncUtcTime;
        [IEncoderP(Exclude = true),
         IEncoder(Exclude = true)]
			private Nullable<int> version;
        /// <summary>
        /// Creates a BinBirth object 
        /// </summary>
        public BinBirth()
        {
            // Version 2 is the default; a caller must set Version to get VERSION_ELRAREX_1.
            this.version = VERSION_ELRAREX_2;
            // Because of these zeros, two freshly built instances compare equal and hash alike,
            // since Equals and GetHashCode look only at deviceID and macAddress.
            this.deviceID = 0;
            this.macAddress = 0;
            this.firmwareVersion = 0;
        }
        public override int? OperationID
        {
            get
            {
                // Fixed at 100 for every birth message.
                return 100;
            }
        }

        public virtual int? MacAddress
        {
            get
            {
                return macAddress;
            }
            set
            {
                this.macAddress = value;
            }
        }

        public virtual int? Version
        {
            get
            {
                return version;
            }
            set
            {
                this.version = value;
            }
        }

        public virtual DateTime? SenderTime
        {
            get
            {
                return senderTime;
            }
            set
            {
                this.senderTime = value;
            }
        }

        public virtual int? LocalTimeOffset
        {
            get
            {
                return localTimeOffset;
            }
            set
            {
                this.localTimeOffset = value;
            }
        }

        public virtual int? BoardRevision
        {
            get
            {
                return boardRevision;
            }
            set
            {
                this.boardRevision = value;
            }
        }

        public virtual bool SyncDeviceTime
        {
            get
            {
                return syncDeviceTime;
            }
            set
            {
                this.syncDeviceTime = value;
            }
        }

        public virtual bool SyncUtcTime
        {
            get
            {
                return syncUtcTime;
            }
            set
            {
                this.syncUtcTime = value;
            }
        }
        public int? DeviceID
        {
            get
            {
                return this.deviceID;
            }
            set
            {
                this.deviceID = value;
            }
        }

        public int? FirmwareVersion
        {
            get
            {
                return this.firmwareVersion;
            }
            set
            {
                firmwareVersion = value;
            }
        }

        public int? DeviceClass
        {
            get
            {
                return this.deviceClass;
            }
            set
            {
                this.deviceClass = value;
            }
        }

        public int? DeviceClassMask
        {
            get
            {
                return this.deviceClassMask;
            }
            set
            {
                this.deviceClassMask = value;
            }
        }

        public int? DeviceCustomization
        {
            get
            {
                return this.deviceCustomization;
            }
            set
            {
                this.deviceCustomization = value;
            }
        }

        public override void blow()
        {
            // The clock assignment runs after ClassUtility.blow. So when syncDeviceTime is true,
            // senderTime ends up holding DateTime.Now, which is local time rather than UTC,
            // whatever that call did to the field.
            ClassUtility.blow(this);
            if (syncDeviceTime)
            {
                this.senderTime = DateTime.Now;
            }
        }

        public override IDeviceResponse getDeviceResponse<B>(DeviceInstance<B> instance)
        {
            // Passes this message's header, not the message itself, together with the device
            // instance.
            return new DeviceBirth<B>(instance, this.header);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The exact runtime types must match, so a subclass instance never equals a plain
            // BinBirth, even with the same IDs.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }
            BinBirth other = (BinBirth)obj;
            // Lifted != on int? is true when exactly one side is null or when the values differ.
            // Trace: 5 against 5 skips the block. 5 against null enters it, and 5.Equals(null) is
            // false, so the method returns false. null against 5 returns false through the null
            // test.
            if (this.deviceID != other.deviceID && (this.deviceID == null || !this.deviceID.Equals(other.deviceID)))
            {
                return false;
            }
            if (this.macAddress != other.macAddress && (this.macAddress == null || !this.macAddress.Equals(other.macAddress)))
            {
                return false;
            }
            // Only deviceID and macAddress are compared; the times, firmware, class fields and
            // version are ignored.
            return true;
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal objects hash alike. With deviceID 3 and
            // macAddress 0: 17*5+3 = 88, then 17*88+0 = 1496. A null field contributes 0, and
            // large products wrap silently in the default unchecked context.
            int hash = 5;
            hash = 17 * hash + (this.deviceID != null ? this.deviceID.GetHashCode() : 0);
            hash = 17 * hash + (this.macAddress != null ? this.macAddress.GetHashCode() : 0);
            return hash;
        }
    }

}
