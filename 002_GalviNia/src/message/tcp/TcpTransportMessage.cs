using System;
using System.Reflection;
using GalviNia.message.factory;
using GalviNia.message.bin;
using GalviNia.message.sms;
using GalviNia.message.txt;
using GalviNia.encode.annotation;
using GalviNia.logger;
using GalviNia.action;
using GalviNia.action.core;
using GalviNia.core;
using GalviNia.account;
using TorneLor.utility;
using GalviNia.message.status;
using GalviNia.application;

namespace GalviNia.message.tcp
{
		/// <summary>
		/// Carries a nested message of another format; formatID chooses its decoder through
		/// FormatFactory.
		/// </summary>
		public class TcpTransportMessage : TcpMessage
		{
						
			[IEncoder(Order = 1)]
			private int? formatID;
			
			[IEncoder(Order = 2)]
			[IClassEncoder(FactoryKey = "formatID", Factory = typeof(FormatFactory))]
			private object message;
			
			public virtual int? FormatID {
				get{
					return formatID;
				}
				
				set{
					this.formatID = value;
				}
			}

			public virtual object Message {
				get{
					return this.message;
				}
				
				// Setting the message derives formatID from its type: SMS 2, binary 1, TCP 4, text
				// 8. An unmatched type leaves formatID unchanged.
				set{
					this.message = value;
					
					if(value != null){
						// The check is whether the header type can be assigned from the value's
						// type, so it matches that header class or one of its subclasses.
						if(typeof(SmsHeader).GetTypeInfo().IsAssignableFrom(value.GetType().GetTypeInfo())){
							formatID = 2;
						}else if(typeof(BinHeader).GetTypeInfo().IsAssignableFrom(value.GetType().GetTypeInfo())){
							formatID = 1;
						}else if(typeof(TcpHeader).GetTypeInfo().IsAssignableFrom(value.GetType().GetTypeInfo())){
							formatID = 4;
						}else if(typeof(TxtHeader).GetTypeInfo().IsAssignableFrom(value.GetType().GetTypeInfo())){
							formatID = 8;
						}
					}
				}
			}
					
			public override int? OperationID 
			{
				get{ return TRANSPORT_MESSAGE; }
			}
			
			
			/// <summary>
			/// A failed cast is logged and yields default(M) instead of throwing.
			/// </summary>
			public virtual M getContent<M> (){
				object message = this.Message;
				M content;
				
				try {
					content = (M) message;
				} catch(Exception e){
					LoggingException.exception(e);
					content = default(M);
				}
				
				return (M) content;
			}

			/// <summary>
			/// False when either ID is null, even if both are null.
			/// </summary>
			public virtual bool hasFormat (int? formatID){
				bool result = false;

				if((this.formatID != null) && (formatID != null)){
					result = this.formatID.Equals(formatID);
				}
				
				return result;
			}
			
			/// <summary>
			/// Gets the core response to this message.
			/// </summary>
			/// <returns>The core response.</returns>
			/// <param name="instance">Gateway instance.</param>
			public override IResponse getCoreResponse(CoreInstance instance){
				return new CoreTransportMessage(instance, header);
			}
			
			/// <summary>
			/// Gets the application response to this message.
			/// </summary>
			/// <returns>The application response.</returns>
			/// <param name="instance">Application instance.</param>
			public override IResponse getApplicationResponse(ApplicationInstance instance){
				throw new NotSupportedException("Not supported yet.");
			}
		}
	
}
