/*
 * A bundle of EventPage entries described by three fields. eventsPagesCount is the SizeOf of the
 * collection and the Loop of its ICollectionEncoder. eventPageMask is the MaskOf its elements and
 * that encoder's Mask. The three setters are independent, so replacing the pages leaves the count
 * and mask as they were.
 */
namespace GalviNia.message.pressure {
	
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	using ICollectionEncoder = GalviNia.encode.annotation.ICollectionEncoder;
	
	public class EventBundleData: BundleData {
		
		[IEncoder(Order = 2, MaskOf = "eventsPages[]")]
		private int? eventPageMask;
		
		[ICollectionEncoder(Mask = "eventPageMask", Value = typeof(EventPage), Loop = "eventsPagesCount")]
		[IEncoder(Order = 3)]
		private System.Collections.Generic.ICollection<EventPage> eventsPages;
		
		/// <summary>
		/// Declared last but ranked Order 1, so the count comes before the mask and the pages.
		/// </summary>
		[IEncoder(Order = 1, SizeOf = "eventsPages")]
		private int? eventsPagesCount;
		
		public virtual int? EventPageMask {
			get {
				return eventPageMask;
			}
			
			set {
				this.eventPageMask = value;
			}
		}
		
		
		public virtual System.Collections.Generic.ICollection<EventPage> EventsPages {
			get {
				return eventsPages;
			}
			
			set {
				this.eventsPages = value;
			}
		}
		
		
		public virtual int? EventsPagesCount {
			get {
				return eventsPagesCount;
			}
			
			set {
				this.eventsPagesCount = value;
			}
		}
		
	}

}
