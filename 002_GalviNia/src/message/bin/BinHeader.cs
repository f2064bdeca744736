/*
 * Frames each binary message. It holds a version, device and MAC identifiers, request and
 * operation ids, a modifier, a data mask, the message type, the message body, the data size and a
 * checksum marked as CRC32 and binary-only. The body is built by BinMessageFactory keyed on
 * operationID, with dataMask as its mask. For that reason the Message setter copies the body's own
 * OperationID into the header. Modifier flags can be read either as bit tests or as an exact
 * match.
 */
using System;
using GalviNia.crc;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message;
using GalviNia.message.id;
using GalviNia.message.bin;
using GalviNia.message.factory;

namespace GalviNia.message.bin
{

    [IVariableEncoder(Name="binHeader")]
    public class BinHeader : Header<BinMessage, BinHeader>
    {

        /// <summary>
        /// New headers start at version 1 unless Version is set afterwards.
        /// </summary>
        private const int DEFAULT_VERSION = 1;

		[IEncoder(Order = 1, DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? version;
		[IEncoder(Order = 2, DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? deviceID;
		[IEncoder(Order = 3, DeviceType = IDeviceType.ULONG_TYPE)]
		
		private int? macAddress;
		[IEncoder(Order = 4, DeviceType = IDeviceType.LONG_TYPE)]
		
		private int? requestID;
		[IEncoder(Order = 5, Reference = typeof(BinMessage), DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? operationID;
		[IEncoder(Order = 6, Reference = typeof(IModifier), DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? modifier;
		/// <summary>
		/// Marked as the mask of the message field. It is changed bit by bit through incDataMask
		/// and decDataMask.
		/// </summary>
		[IEncoder(Order = 7, MaskOf = "message", DeviceType = IDeviceType.LONGLONG_TYPE)]
		
		private long? dataMask;
		[IEncoder(Order = 9, Reference = typeof(IMessageType), DeviceType = IDeviceType.INT_TYPE)]
		
		private int? messageType;
		[IEncoder(Order = 10)]
		[IClassEncoder(Mask = "dataMask", FactoryKey = "operationID", Factory = typeof(BinMessageFactory))]
		
		private BinMessage message;
		[IEncoder(Order = 11, DeviceType = IDeviceType.UINT_TYPE)]
		[IDataSizeEncoder]
		
		private int? dataSize;
		/// <summary>
		/// The checksum follows the body and the data size in encoding order.
		/// </summary>
		[IEncoder(Order = 12, DeviceType = IDeviceType.LONG_TYPE)]
		[IChecksumEncoder(Algorithm = typeof(CRC32), OnlyBinary = true)]
		
		private int? crc;

        public BinHeader() : base()
        {
            this.version = DEFAULT_VERSION;
        }

        /// <summary>
        /// Each access builds a fresh BinGenericMessage, so no two callers share one instance.
        /// ExitMessage below works the same way.
        /// </summary>
        public override BinMessage GenericMessage
        {
            get
            {
                return new BinGenericMessage();
            }
        }
		
        public override BinMessage ExitMessage
        {
            get
            {
                return new BinExitMessage();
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
                version = value;
			}
        }

        /// <summary>
        /// Bit test: true whenever the MODIFIER_SET bit is present, even alongside other flags. A
        /// null modifier gives false.
        /// </summary>
        public virtual bool ModifierSet
        {
            get
            {
                return modifier != null && (modifier & IModifier.MODIFIER_SET) != 0;
            }
        }

        public virtual bool ModifierGet
        {
            get
            {
                return modifier != null && (modifier & IModifier.MODIFIER_GET) != 0;
            }
        }

        public override int? RequestID
        {
            get
            {
                return this.requestID;
            }
            set
            {
                this.requestID = value;
            }
        }

        public override int? OperationID
        {
			get
			{
				return operationID;
			}

			set
			{
				operationID = value;
			}
        }

        public virtual int? Modifier
        {
			get
			{
				return modifier;
			}

			set
			{
				modifier = value;
			}
        }

        public virtual long? DataMask
        {
			get
			{
				return dataMask;
			}

			set
			{
				dataMask = value;
			}
        }

        public override int? MessageType
        {
			get
			{
				return messageType;
			}

			set
			{
				messageType = value;
			}
        }

        public virtual int? DataSize
        {
			get
			{
				return dataSize;
			}

			set
			{
				dataSize = value;
			}
        }

        public virtual int? Crc
        {
			get
			{
				return crc;
			}

			set
			{
				crc = value;
			}
        }

		public override BinMessage Message
        {
			get
			{
				return message;
			}

			// Keeps operationID equal to the body's OperationID so the factory key matches the
			// body. Assigning null clears the body but keeps the old id.
			set
			{
				message = value;
                if (value != null)
                {
                    this.operationID = value.OperationID;
                }
			}
        }

        public override string HeaderType
        {
            get
            {
                return "Elrarex-BinHeader";
            }
        }

        public override int? DeviceID
        {
            get
            {
                return deviceID;
            }
            set
            {
                this.deviceID = value;
            }
        }

        public override int? MacAddress
        {
            get
            {
                return macAddress;
            }
            set
            {
                macAddress = value;
            }
        }

        /// <summary>
        /// Sets the given bits: a mask of 0b0110 combined with 0b0001 becomes 0b0111. If dataMask
        /// is still null, the lifted operator leaves it null, so a mask must be assigned before
        /// bits can be added.
        /// </summary>
        public virtual void incDataMask(long dataMask)
        {
            this.dataMask |= dataMask;
        }

        /// <summary>
        /// Clears the given bits: 0b0111 with 0b0010 becomes 0b0101. A null mask stays null.
        /// </summary>
        public virtual void decDataMask(long dataMask)
        {
            this.dataMask &= ~dataMask;
        }

        /// <summary>
        /// Exact equality, not a bit test: a combined modifier only matches the identical combined
        /// value. Either side being null gives false.
        /// </summary>
        public virtual bool hasModifier(int? modifier)
        {
            if (this.modifier == null || modifier == null)
            {
                return false;
            }
            return this.modifier.Equals(modifier);
        }
	}
}
