/*
 * Abstract base for SMS payloads. It defines operation IDs 200 to 210, which subclasses return
 * from OperationID and which SmsHeader copies when a message is assigned. MessageFormatID is fixed
 * at 2.
 */
namespace GalviNia.message.sms {
	
	public abstract class SmsMessage: Message<SmsHeader, SmsMessage> {
		
		public const int ACTIVATION_CONFIGURATION = 200;
		
		public const int SMART_CONFIGURATION = 201;
		
		public const int SCHEDULE_CONFIGURATION = 202;
		
		public const int MEASURE_REPORT = 203;
		
		public const int STATUS_REPORT = 204;
		
		public const int DEVICE_TEST = 205;
		
		public const int DEVICE_SYNCRO = 206;
		
		public const int SIM_BIRTH = 207;
		
		public const int HUMAN_TEXT = 208;
		
		public const int DEVICE_SMART_MONITOR = 209;
		
		public const int CONTACT_SERVER = 210;
		
		public override int? MessageFormatID {
			
			get {
				return 2;
			}
			
		}
		
	}

}
