/*
 * Describes a TCP message that delivers a batch of SMS headers with a wait time, built up one
 * header at a time through pushSms. The count field is tied to the list by name, so the two travel
 * together in the encoded form.
 */
using System;
using System.Collections.Generic;
using GalviNia.encode.annotation;
using GalviNia.message.sms;
using GalviNia.action;
using GalviNia.core;
using GalviNia.application;

namespace GalviNia.message.tcp
{
		public class TcpDeliverSms : TcpMessage
		{
						
			/// <summary>
			/// Linked to smsCount through Loop, and smsCount at Order 2 comes before this list at
			/// Order 3.
			/// </summary>
			[IEncoder(Order = 3)]
			[ICollectionEncoder(Loop="smsCount", Value = typeof(SmsHeader))]
			private List<SmsHeader> listSms;

			[IEncoder(Order = 1)]
			private int? maxWaitTime;

			[IEncoder(Order = 2, SizeOf = "listSms")]
			private int? smsCount;
					
			/// <summary>
			/// New instances start with a wait time of 30, and nothing else is set.
			/// </summary>
			public TcpDeliverSms(){
				this.maxWaitTime = 30;
			}

			public override int? OperationID 
			{
				get{ return DELIVER_SMS; }
			}
			
			
			public virtual int? SmsCount {
				get{ return smsCount; }

				set{
					this.smsCount = value;
				}
			}

			
			public virtual List<SmsHeader> ListSms {
				get{ return listSms; }

				set{
					this.listSms = value;
				}
			}
			
			public virtual int? MaxWaitTime {
				get{ return maxWaitTime; }

				set{
					this.maxWaitTime = value;
				}
			}
					
			
			/// <summary>
			/// Gets the core response to this message.
			/// </summary>
			/// <returns>The core response.</returns>
			/// <param name="instance">Gateway instance.</param>
			public override IResponse getCoreResponse(CoreInstance instance){
				throw new NotSupportedException("Not supported yet.");
			}
			
			/// <summary>
			/// Gets the application response to this message.
			/// </summary>
			/// <returns>The application response.</returns>
			/// <param name="instance">Application instance.</param>
			public override IResponse getApplicationResponse(ApplicationInstance instance){
				throw new NotSupportedException("Not supported yet.");
			}
			
			public virtual void pushSms(SmsHeader sms){
				// Creates the list on first use, so a fresh message accepts pushes without a prior
				// ListSms assignment; smsCount is not changed here.
				if(this.listSms == null){
					this.listSms = new List<SmsHeader>();
				}
				
				this.listSms.Add(sms);
			}
		}
	
}
