/*
 * Carries a firmware transfer message with operation id 105. It holds a firmware version, sequence
 * and page counters, success and failure counts, and a variable-length list of BinFirmwareAddress
 * entries. Each encoded field's position comes from its IEncoder Order. The address count at Order
 * 8 comes before the list it sizes at Order 9, and the list's collection encoder loops over that
 * count. A device response is built from the device instance and this message's header as a
 * DeviceFirmware.
 */
using System.Collections.Generic;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.id;
using GalviNia.message.factory;
using GalviNia.action;
using GalviNia.action.device;
using GalviNia.device;
using GalviNia.utility;

namespace GalviNia.message.bin
{
    public class BinFirmware : BinMessage
	{

		[IEncoder(Order = 1, DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? firmwareVersion;
		[IEncoder(Order = 2, DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? sequenceProgressive;
		[IEncoder(Order = 3, DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? sequenceSize;
		[IEncoder(Order = 4, DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? pageNumber;
		[IEncoder(Order = 5, DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? pageCount;
		[IEncoder(Order = 6, DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? successCount;
		[IEncoder(Order = 7, DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? failureCount;
		/// <summary>
		/// Marked as the size of listAddresses, so it should equal listAddresses.Count when
		/// encoding. The list's collection encoder uses it as its loop count: a value of 3 means
		/// three BinFirmwareAddress entries follow.
		/// </summary>
		[IEncoder(Order = 8, SizeOf = "listAddresses", DeviceType = IDeviceType.UINT_TYPE)]
		
		private int? addressesSize;
		[IEncoder(Order = 9)]
		[ICollectionEncoder(Loop = "addressesSize", Value = typeof(BinFirmwareAddress))]
		
		private List<BinFirmwareAddress> listAddresses;

        public virtual int? FirmwareVersion
        {
			get
			{
				return firmwareVersion;
			}

			set
			{
				firmwareVersion = value;
			}
        }

        public virtual int? SequenceProgressive
        {
			get
			{
				return sequenceProgressive;
			}

			set
			{
				sequenceProgressive = value;
			}
        }

        public virtual int? SequenceSize
        {
			get
			{
				return sequenceSize;
			}

			set
			{
				sequenceSize = value;
			}
        }

        public virtual int? PageNumber
        {
			get
			{
				return pageNumber;
			}

			set
			{
				pageNumber = value;
			}
        }

        public virtual int? SuccessCount
        {
			get
			{
				return successCount;
			}

			set
			{
				successCount = value;
			}
        }

        public virtual int? FailureCount
        {
			get
			{
				return failureCount;
			}

			set
			{
				failureCount = value;
			}
        }

        /// <summary>
        /// Fixed identifier for this message kind. BinHeader copies it into its own operationID
        /// when this message is assigned as its body.
        /// </summary>
        public override int? OperationID
        {
            get
            {
                return 105;
            }
        }

        public virtual int? AddressesSize
        {
			get
			{
				return addressesSize;
			}

			set
			{
				addressesSize = value;
			}
        }

        public virtual List<BinFirmwareAddress> ListAddresses
        {
			get
			{
				return listAddresses;
			}

			set
			{
				listAddresses = value;
			}
        }

        public virtual int? PageCount
        {
			get
			{
				return pageCount;
			}

			set
			{
				pageCount = value;
			}
        }

        /// <summary>
        /// Returns false for both a null list and an empty one, so callers need no separate null
        /// check.
        /// </summary>
        public virtual bool hasAddresses()
        {
            return listAddresses != null && listAddresses.Count > 0;
        }

        /// <summary>
        /// A null count means no failures. Only a positive count returns true.
        /// </summary>
        public virtual bool hasFailures()
        {
            return failureCount != null && failureCount > 0;
        }

        /// <summary>
        /// The type parameter B passes straight through to DeviceFirmware, which receives the
        /// header rather than this message object.
        /// </summary>
        public override IDeviceResponse getDeviceResponse<B>(DeviceInstance<B> instance)
        {
            return new DeviceFirmware<B>(instance, this.header);
        }

        public override void blow()
        {
            ClassUtility.blow(this);
        }
	}
}
