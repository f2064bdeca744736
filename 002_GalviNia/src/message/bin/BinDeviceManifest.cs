/*
 * Describes a device's identity and hardware as operation 118, using ten flat fields: one string
 * capped by MaxByteSize 16 and nine signed bytes. The encoder attributes fix their order from 1 to
 * 10. The properties only store and return the values, and blow passes the message to
 * ClassUtility.blow.
 */
using GalviNia.encode.annotation;
using GalviNia.utility;

namespace GalviNia.message.bin
{
    public class BinDeviceManifest : BinMessage
    {
        /// <summary>
        /// Every numeric field here is a signed 8-bit value in the encoding, so only -128 to 127
        /// fits, even though the C# type is int?.
        /// </summary>
        [IEncoder(Order = 1, DeviceType = IEncoderDeviceType.SIGNEDINT8)]
        private int? manifestClass = null;

        /// <summary>
        /// MaxByteSize limits the encoded form to 16 bytes; this is a byte count, not a character
        /// count.
        /// </summary>
        [IEncoder(Order = 2, MaxByteSize = 16)]
        private string deviceFamily = null;

        [IEncoder(Order = 3, DeviceType = IEncoderDeviceType.SIGNEDINT8)]
        private int? deviceClass = null;

        [IEncoder(Order = 4, DeviceType = IEncoderDeviceType.SIGNEDINT8)]
        private int? boardRevision = null;
        
        [IEncoder(Order = 5, DeviceType = IEncoderDeviceType.SIGNEDINT8)]
        private int? bootloaderRevision = null;

        [IEncoder(Order = 6, DeviceType = IEncoderDeviceType.SIGNEDINT8)]
        private int? flashSchemaIndex = null;
        
        [IEncoder(Order = 7, DeviceType = IEncoderDeviceType.SIGNEDINT8)]
        private int? miwiReady = null;
        
        [IEncoder(Order = 8, DeviceType = IEncoderDeviceType.SIGNEDINT8)]
        private int? powerSupplyType = null;
        
        [IEncoder(Order = 9, DeviceType = IEncoderDeviceType.SIGNEDINT8)]
        private int? batteryType = null;

        [IEncoder(Order = 10, DeviceType = IEncoderDeviceType.SIGNEDINT8)]
        private int? edition = null;
        
        /// <summary>
        /// Fixed operation number 118 for the manifest message.
        /// </summary>
        public override int? OperationID 
        {
            get
            {
                return 118;
            }
        }


        /// <summary>
        /// There are no nested objects, so only the message itself is passed to ClassUtility.blow.
        /// </summary>
        public override void blow()
        {
            ClassUtility.blow(this);
        }

        public virtual int? ManifestClass
        {
            get
            {
                return this.manifestClass;
            }
            set
            {
                this.manifestClass = value;
            }
        }

        /// <summary>
        /// The value is stored as given; the 16-byte cap from the field's attribute is not checked
        /// here, so a longer string reaches the encoder unchanged.
        /// </summary>
        public virtual string DeviceFamily
        {
            get
            {
                return this.deviceFamily;
            }
            set
            {
                this.deviceFamily = value;
            }
        }

        public virtual int? DeviceClass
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


        public virtual int? BoardRevision
        {
            get
            {
                return this.boardRevision;
            }
            set
            {
                this.boardRevision = value;
            }
        }

        public virtual int? BootloaderRevision
        {
            get
            {
                return this.bootloaderRevision;
            }
            set
            {
                this.bootloaderRevision = value;
            }
        }

        public virtual int? FlashSchemaIndex
        {
            get
            {
                return this.flashSchemaIndex;
            }
            set
            {
                this.flashSchemaIndex = value;
            }
        }


        public virtual int? MiwiReady
        {
            get
            {
                return this.miwiReady;
            }
            set
            {
                this.miwiReady = value;
            }
        }

        public virtual int? PowerSupplyType
        {
            get
            {
                return this.powerSupplyType;
            }
            set
            {
                this.powerSupplyType = value;
            }
        }

        public virtual int? BatteryType
        {
            get
            {
                return this.batteryType;
            }
            set
            {
                this.batteryType = value;
            }
        }


        public virtual int? Edition
        {
            get
            {
                return this.edition;
            }
            set
            {
                this.edition = value;
            }
        }


    }
}
