/*
 * Header wrapping one SmsMessage. Its fields rank as: version byte, device ID, operation ID, phone
 * and SMSC of at most 16 bytes each, message date, validity, the message itself, and a CRC32
 * checksum last. The message field is built through SmsMessageFactory with operationID as its
 * FactoryKey, and the Message setter copies the message's own OperationID into that field, which
 * keeps the two matched. MacAddress, MessageType, RequestID, GenericMessage and ExitMessage return
 * fixed values, and the setters of the first three discard their input.
 */
namespace GalviNia.message.sms {
	
	using System;
	using IDeviceType = GalviNia.encode.IDeviceType;
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	using IVariableEncoder = GalviNia.encode.annotation.IVariableEncoder;
	using IChecksumEncoder = GalviNia.encode.annotation.IChecksumEncoder;
	using IClassEncoder = GalviNia.encode.annotation.IClassEncoder;
	using CRC32 = GalviNia.crc.CRC32;
	using SmsMessageFactory = GalviNia.message.factory.SmsMessageFactory;
	
	[IVariableEncoder(Name = "smsHeader")] public class SmsHeader: Header<SmsMessage, SmsHeader> {
		
		private const int DEFAULT_VERSION = 1;
		
		/// <summary>
		/// Initial value of the validity field, applied by its initializer.
		/// </summary>
		private const int DEFAULT_VALIDITY = 0xC4;
		
		[IEncoder(Order = 1, DeviceType = DeviceTypeConstants.BYTE)]
		private int? version;
		
		[IEncoder(Order = 2, DeviceType = IDeviceType.UINT_TYPE)]
		private int? deviceID;
		
		[IEncoder(Order = 3, DeviceType = DeviceTypeConstants.BYTE)]
		private int? operationID;
		
		[IEncoder(Order = 4, MaxByteSize = 16)]
		private string phone;
		
		[IEncoder(Order = 5, MaxByteSize = 16)]
		private string smsc;
		
		[IEncoder(Order = 6, DeviceType = DeviceTypeConstants.DATE)]
		private System.Nullable<DateTime> messageDate;
		
		[IEncoder(Order = 7, DeviceType = IDeviceType.UINT_TYPE)]
		private System.Nullable<int> validity = DEFAULT_VALIDITY;
		
		/// <summary>
		/// operationID, ranked Order 3, is the FactoryKey that selects which SmsMessage subclass
		/// SmsMessageFactory supplies here.
		/// </summary>
		[IEncoder(Order = 8), IClassEncoder(FactoryKey = "operationID", Factory = typeof(SmsMessageFactory))]
		private SmsMessage message;
		
		/// <summary>
		/// The last field, marked for a CRC32 checksum with OnlyBinary set.
		/// </summary>
		[IEncoder(Order = 9, DeviceType = DeviceTypeConstants.BINARY32), IChecksumEncoder(Algorithm = typeof(CRC32), OnlyBinary = true)]
		private int? crc;
		
		/// <summary>
		/// Every new header starts with version 1 and the current local time as its message date.
		/// </summary>
		public SmsHeader() {
			this.version = DEFAULT_VERSION;
			this.messageDate = DateTime.Now;
		}
		
		/// <summary>
		/// Returns default(SmsMessage), which is null for this class type, and the same holds for
		/// ExitMessage.
		/// </summary>
		public override SmsMessage GenericMessage {
			
			get {
				return default(SmsMessage);
			}
			
		}
		
		public override SmsMessage ExitMessage {
			
			get {
				return default(SmsMessage);
			}
			
		}
		
			public virtual int? Version {
			get {
				return version;
			}
			
			set {
				this.version = value;
			}
		}
		
		
			public override int? DeviceID {
			get {
				return deviceID;
			}
			
			set {
				this.deviceID = value;
			}
		}
		
		
			public override int? OperationID {
			get {
				return operationID;
			}
			
			set {
				this.operationID = value;
			}
		}
		
		
			public virtual int? Crc {
			get {
				return crc;
			}
			
			set {
				this.crc = value;
			}
		}
		
		
			public override SmsMessage Message {
			get {
				return message;
			}
			
			set {
				this.message = value;
				// Assigning null clears the message but keeps the previous operationID.
				if (value != null) {
					this.operationID = value.OperationID;
				}
			}
		}
		
		public override string HeaderType {
			
			get {
				return "Elrarex-SmsHeader";
			}
			
		}
		
			public virtual string Phone {
			get {
				return phone;
			}
			
			set {
				this.phone = value;
			}
		}
		
		
			public virtual string Smsc {
			get {
				return smsc;
			}
			
			set {
				this.smsc = value;
			}
		}
		
		
			public virtual System.Nullable<DateTime> MessageDate {
			get {
				return messageDate;
			}
			
			set {
				this.messageDate = value;
			}
		}
		
		
			/// <summary>
			/// Always null. Assignments are ignored, and MessageType (always 1) and RequestID
			/// (always -1) behave the same way.
			/// </summary>
			public override int? MacAddress {
			get {
				return null;
			}
			
			set {
			}
		}
		
		
			public override int? MessageType {
			get {
				return 1;
			}
			
			set {
			}
		}
		
		
			public override int? RequestID {
			get {
				return -1;
			}
			
			set {
			}
		}
		
		public virtual int? Validity {
			get {
				return validity;
			}
			
			set {
				this.validity = value;
			}
		}
		
	}
	
}
