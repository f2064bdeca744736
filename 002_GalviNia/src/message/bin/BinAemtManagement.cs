/*
 * Holds the values of a binary message with operation ID 115: six nullable fields that the
 * attributes number 1 to 6 for IEncoder, each read and written through a plain property. Every
 * field also carries IEncoderP(Exclude = true), so all six are treated the same way under that
 * attribute. blow hands the whole object to ClassUtility.blow. ToString prints the fields in the
 * same sequence as their Order values, inside one pair of brackets.
 */
using GalviNia.action;
using GalviNia.message;
using GalviNia.message.id;
using GalviNia.utility;
using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
namespace GalviNia.message.bin
{
    public class BinAemtManagement : BinMessage
	{
        [IEncoderP(Exclude = true),
         IEncoder(Order = 1, DeviceType = IDeviceType.INT_TYPE)]
			private int? powerSupplyID;
        /// <summary>
        /// Order 2 links this value to IAemtOperationRequest through Reference and types it
        /// CHAR_TYPE, while the other numeric fields use INT_TYPE.
        /// </summary>
        [IEncoderP(Exclude = true),
         IEncoder(Order = 2, Reference = typeof(IAemtOperationRequest), DeviceType = IDeviceType.CHAR_TYPE)]
			private int? operationRequest;
        [IEncoderP(Exclude = true),
         IEncoder(Order = 3, DeviceType = IDeviceType.INT_TYPE)]
			private int? reference;
        [IEncoderP(Exclude = true),
         IEncoder(Order = 4, DeviceType = IDeviceType.INT_TYPE)]
			private int? minimumCurrent;
        /// <summary>
        /// The two version strings give MaxByteSize = 20 and no DeviceType, unlike the integer
        /// fields above.
        /// </summary>
        [IEncoderP(Exclude = true),
         IEncoder(Order = 5, MaxByteSize = 20)]
			private string powerSupplyFirmwareVersion;
        [IEncoderP(Exclude = true),
         IEncoder(Order = 6, MaxByteSize = 20)]
			private string powerSupplyHardwareVersion;
		public override int? OperationID
		{
			get
			{
				// Fixed at 115 with no setter, so every instance reports the same operation.
				return 115;
			}
		}

		/// <returns> the minimumCurrent </returns>
		public virtual int? MinimumCurrent
		{
			get
			{
				return minimumCurrent;
			}
			set
			{
			    this.minimumCurrent = value;
			}
		}

		/// <returns> the operationRequest </returns>
		public virtual int? OperationRequest
		{
			get
			{
				return operationRequest;
			}
			set
			{
			    this.operationRequest = value;
			}
		}

		/// <returns> the powerSupplyFirmwareVersion </returns>
		public virtual string PowerSupplyFirmwareVersion
		{
			get
			{
				return powerSupplyFirmwareVersion;
			}
			set
			{
			    this.powerSupplyFirmwareVersion = value;
			}
		}

		/// <returns> the powerSupplyHardwareVersion </returns>
		public virtual string PowerSupplyHardwareVersion
		{
			get
			{
				return powerSupplyHardwareVersion;
			}
			set
			{
			    this.powerSupplyHardwareVersion = value;
			}
		}

		/// <returns> the powerSupplyID </returns>
		public virtual int? PowerSupplyID
		{
			get
			{
				return powerSupplyID;
			}
			set
			{
			    this.powerSupplyID = value;
			}
		}

		/// <returns> the reference </returns>
		public virtual int? Reference
		{
			get
			{
				return reference;
			}
			set
			{
			    this.reference = value;
			}
		}

		public override void blow()
		{
			ClassUtility.blow(this);
		}

		public override string ToString()
		{
			// Each field is written as Name:value followed by a comma and a carriage return plus
			// line feed, and the last field closes the bracket instead. For example, the output
			// starts with [PowerSupplyID:3, on its own line and ends with
			// PowerSupplyHardwareVersion:B1].
			AStringBuilder builder = new AStringBuilder();
			builder.Append("[PowerSupplyID:").Append(powerSupplyID).Append(",\r\n");
			builder.Append("OperationRequest:").Append(operationRequest).Append(",\r\n");
			builder.Append("Reference:").Append(reference).Append(",\r\n");
			builder.Append("MinimumCurrent:").Append(minimumCurrent).Append(",\r\n");
			builder.Append("PowerSupplyFirmwareVersion:").Append(powerSupplyFirmwareVersion).Append(",\r\n");
			builder.Append("PowerSupplyHardwareVersion:").Append(powerSupplyHardwareVersion).Append("]");
			return builder.ToString();
		}
	}

}
