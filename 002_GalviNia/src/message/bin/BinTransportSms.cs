/*
 * Bin message that carries an SMS under operation ID 113, with its fields serialized in the
 * IEncoder Order given on each. The SMS_TYPE constants are the values defined for smsType. Text is
 * capped at 165 bytes, while binary content has a one-byte size field and at most 140 bytes of
 * data; smsc and phone allow 16 bytes each.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.utility;

namespace GalviNia.message.bin
{
	public class BinTransportSms : BinMessage
	{
		public const int SMS_TYPE_TEXT = 0;
		public const int SMS_TYPE_BINARY = 1;

		[IEncoder(Order = 1, DeviceType = IDeviceType.UINT_TYPE)]
		private int? smsType;

		[IEncoder(Order = 2, MaxByteSize = 16)]
		private string smsc;

		[IEncoder(Order = 3, MaxByteSize = 16)]
		private string phone;

		[IEncoder(Order = 4, MaxByteSize = 165)]
		private string text;

		[IEncoder(Order = 5, DeviceType = IDeviceType.BYTE_TYPE)]
		private int? binarySize;

		[IEncoder(Order = 6, MaxByteSize = 140)]
		private string binaryData;

		public override int? OperationID
		{
			get
			{
				return 113;
			}
		}


		public virtual int? SmsType
		{
			get
			{
				return smsType;
			}
			set
			{
				this.smsType = value;
			}
		}


		public virtual string Smsc
		{
			get
			{
				return smsc;
			}
			set
			{
				this.smsc = value;
			}
		}


		public virtual string Phone
		{
			get
			{
				return phone;
			}
			set
			{
				this.phone = value;
			}
		}


		public virtual string Text
		{
			get
			{
				return text;
			}
			set
			{
				this.text = value;
			}
		}


		public virtual int? BinarySize
		{
			get
			{
				return binarySize;
			}
			set
			{
				this.binarySize = value;
			}
		}


		public virtual string BinaryData
		{
			get
			{
				return binaryData;
			}
			set
			{
				this.binaryData = value;
			}
		}

		public override void blow()
		{
			ClassUtility.blow(this);
		}
	}

}
