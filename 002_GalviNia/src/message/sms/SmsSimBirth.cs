/*
 * SIM birth payload of four strings, ranked phone, SMSC, PIN and PUK, capped at 16, 16, 5 and 16
 * bytes. OperationID is fixed at SIM_BIRTH (207).
 */
namespace GalviNia.message.sms {
	
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	
	public class SmsSimBirth: SmsMessage {
		
		[IEncoder(Order = 1, MaxByteSize = 16)]
		private string phone;
		
		[IEncoder(Order = 2, MaxByteSize = 16)]
		private string smsc;
		
		[IEncoder(Order = 3, MaxByteSize = 5)]
		private string pin;
		
		[IEncoder(Order = 4, MaxByteSize = 16)]
		private string puk;
		
		public override int? OperationID {
			get {
				return SmsMessage.SIM_BIRTH;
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
		
		
		public virtual string Pin {
			get {
				return pin;
			}
			
			set {
				this.pin = value;
			}
		}
		
		
		public virtual string Puk {
			get {
				return puk;
			}
			
			set {
				this.puk = value;
			}
		}
		
	}
	
}
