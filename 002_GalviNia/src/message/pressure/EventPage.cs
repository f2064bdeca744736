/*
 * One dated event entry holding three groups, contacts, counters and analogs. Each group is a
 * count marked SizeOf its collection, a mask marked MaskOf its elements, and the collection
 * itself, whose ICollectionEncoder names that count as Loop and that mask as Mask. The Order
 * values rank the date first, then contacts (2 to 4), counters (5 to 7) and analogs (8 to 10),
 * which differs from the declaration order. No setter updates another field, so a caller who
 * changes a collection must also set its count and mask.
 */
namespace GalviNia.message.pressure {
	
	using System;
	using IEncoder = GalviNia.encode.annotation.IEncoder;
	using ICollectionEncoder = GalviNia.encode.annotation.ICollectionEncoder;
	
	public class EventPage {
		
		/// <summary>
		/// Declared first, but Orders 8 to 10 place the analog group after the counters.
		/// </summary>
		[IEncoder(Order = 8, SizeOf = "analogsPages")]
		private int? analogsCount;
		
		[IEncoder(Order = 9, MaskOf = "analogsPages[]")]
		private int? analogsMask;
		
		/// <summary>
		/// Each element is decoded as an AnalogEventPage, with analogsCount as Loop and analogsMask
		/// as Mask.
		/// </summary>
		[IEncoder(Order = 10), ICollectionEncoder(Value = typeof(AnalogEventPage), Loop = "analogsCount", Mask = "analogsMask")]
		private System.Collections.Generic.ICollection<AnalogEventPage> analogsPages;
		
		[IEncoder(Order = 2, SizeOf = "contactsPages")]
		private int? contactsCount;
		
		[IEncoder(Order = 3, MaskOf = "contactsPages[]")]
		private int? contactsMask;
		
		/// <summary>
		/// Each element is decoded as a ContactEventPage.
		/// </summary>
		[ICollectionEncoder(Value = typeof(ContactEventPage), Loop = "contactsCount", Mask = "contactsMask")]
		[IEncoder(Order = 4)]
		private System.Collections.Generic.ICollection<ContactEventPage> contactsPages;
		
		[IEncoder(Order = 5, SizeOf = "countersPages")]
		private int? countersCount;
		
		/// <summary>
		/// Order 6 places this field between the counter
		/// count and the counter pages.
		/// </summary>
		[IEncoder(Order = 6, MaskOf = "countersPages[]")]
		private int? countersMask;
		
		/// <summary>
		/// Each element is decoded as a CounterEventPage.
		/// </summary>
		[IEncoder(Order = 7), ICollectionEncoder(Value = typeof(CounterEventPage), Loop = "countersCount", Mask = "countersMask")]
		private System.Collections.Generic.ICollection<CounterEventPage> countersPages;
		
		/// <summary>
		/// Declared last but ranked Order 1, so the date precedes all three groups.
		/// </summary>
		[IEncoder(Order = 1)]
		private System.Nullable<DateTime> dateTime;
		
		public virtual System.Nullable<DateTime> DateTime {
			get {
				return dateTime;
			}
			
			set {
				this.dateTime = value;
			}
		}
		
		
		/// <summary>
		/// Setting this count does not resize ContactsPages, and the count is the Loop of that
		/// collection.
		/// </summary>
		public virtual int? ContactsCount {
			get {
				return contactsCount;
			}
			
			set {
				this.contactsCount = value;
			}
		}
		
		
		public virtual System.Collections.Generic.ICollection<ContactEventPage> ContactsPages {
			get {
				return contactsPages;
			}
			
			set {
				this.contactsPages = value;
			}
		}
		
		
		public virtual int? CountersCount {
			get {
				return countersCount;
			}
			
			set {
				this.countersCount = value;
			}
		}
		
		
		public virtual int? AnalogsCount {
			get {
				return analogsCount;
			}
			
			set {
				this.analogsCount = value;
			}
		}
		
		
		public virtual System.Collections.Generic.ICollection<AnalogEventPage> AnalogsPages {
			get {
				return analogsPages;
			}
			
			set {
				this.analogsPages = value;
			}
		}
		
		
		public virtual int? ContactsMask {
			get {
				return contactsMask;
			}
			
			set {
				this.contactsMask = value;
			}
		}
		
		
		public virtual int? CountersMask {
			get {
				return countersMask;
			}
			
			set {
				this.countersMask = value;
			}
		}
		
		
		public virtual System.Collections.Generic.ICollection<CounterEventPage> CountersPages {
			get {
				return countersPages;
			}
			
			set {
				this.countersPages = value;
			}
		}
		
		
		public virtual int? AnalogsMask {
			get {
				return analogsMask;
			}
			
			set {
				this.analogsMask = value;
			}
		}
		
	}

}
