/*
 * Wraps one value whose type TxtWrapperFactory chooses from valueID, with progressive, size and
 * mask fields around it. getContentValue hands the value back typed only when the caller names its
 * exact runtime class.
 */
using System;
using GalviNia.encode.annotation;
using GalviNia.message.factory;
using GalviNia.logger;

namespace GalviNia.message.txt
{
		public class TxtWrapper : TxtMessage
		{

			[IEncoder(Order = 2)]
			private int? progressive;

			[IEncoder(Order = 3)]
			private int? size;

			[IEncoder(Order = 6)]
			[IClassEncoder(FactoryKey = "valueID", Factory = typeof(TxtWrapperFactory))]
			private object value;
						
			[IEncoder(Order = 1)]
			private int? valueID;

			/// <summary>
			/// Tied to value by MaskOf, just as valueID at Order 1 keys the factory for value at
			/// Order 6.
			/// </summary>
			[IEncoder(Order = 5, MaskOf = "value")]
			private long? valueMask;

			[IEncoder(Order = 4)]
			private int? wrapperMask;
					
			public override int? OperationID 
			{
				get{ return WRAPPER; }
			}

			/// <summary>
			/// Always null, and sets are discarded.
			/// </summary>
			public override int? ActivityID {
				get{ return null; }

				set{
				}
			}

			public virtual long? ValueMask {
				get{ return valueMask; }

				set{
					this.valueMask = value;
				}
			}

			public virtual object Value {
				get{ return value; }

				set{
					this.value = value;
				}
			}
					

			public virtual int? Progressive {
				get{ return progressive; }

				set{
					this.progressive = value;
				}
			}


			public virtual int? Size {
				get{ return size; }

				set{
					this.size = value;
				}
			}


			public virtual int? ValueID {
				get{ return valueID; }

				set{
					this.valueID = value;
				}
			}

			public virtual int? WrapperMask {
				get{ return wrapperMask; }

				set{
					this.wrapperMask = value;
				}
			}

			public virtual M getContentValue<M> (Type messageClass)
			{
				M message = default(M);
								
				try {
					// Exact type equality, so a subclass of messageClass yields default(M); a null
					// value throws here and is logged, which also yields default(M).
					if(messageClass == value.GetType()){
						message = (M)value;
					}else{
						message = default(M);
					}
				} catch(Exception e){
					LoggingException.exception(e);
					message = default(M);
				}
				
				return message;
			}
				
		}
	
}
