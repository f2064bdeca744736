/*
 * Data holder for one analog event entry: three nullable ints whose IEncoder Order values rank
 * them as register ID, signal identifier, then value. Any field left unset stays null.
 */
namespace GalviNia.message.pressure {
	
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	
	public class AnalogEventPage {
		
		[IEncoder(Order = 1)]
		private int? scadaRegisterID;
		
		[IEncoder(Order = 2)]
		private int? signalIdentifier;
		
		[IEncoder(Order = 3)]
		private int? value;
		
		public virtual int? ScadaRegisterID {
			get {
				return scadaRegisterID;
			}
			
			set {
				this.scadaRegisterID = value;
			}
		}
		
		
		public virtual int? SignalIdentifier {
			get {
				return signalIdentifier;
			}
			
			set {
				this.signalIdentifier = value;
			}
		}
		
		
		public virtual int? Value {
			get {
				return value;
			}
			
			set {
				this.value = value;
			}
		}
		
	}

}
