/*
 * Free-text SMS payload: one string capped at 161 bytes, with OperationID fixed to HUMAN_TEXT
 * (208).
 */
namespace GalviNia.message.sms {
	
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	
	public class SmsHumanText: SmsMessage {
		
		[IEncoder(Order = 1, MaxByteSize = 161)]
		private string text;
		
		public override int? OperationID {
			get {
				return SmsMessage.HUMAN_TEXT;
			}
		}
		
			public virtual string Text {
			get {
				return text;
			}
			
			set {
				this.text = value;
			}
		}
		
	}
	
}
