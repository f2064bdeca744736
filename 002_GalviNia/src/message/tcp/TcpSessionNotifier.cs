using System;
using GalviNia.encode.annotation;
using GalviNia.action;
using GalviNia.core;
using GalviNia.application;

namespace GalviNia.message.tcp
{
		/// <summary>
		/// Session state notice identified by uniqueID.
		/// </summary>
		public class TcpSessionNotifier : TcpMessage
		{
						
			[IEncoder(Order = 2)]
			private int? sessionStateID;

			[IEncoder(Order = 1)]
			private string uniqueID;
			
			public TcpSessionNotifier(){
				// New notifiers start in state 1.
				this.sessionStateID = 1;
			}
			
			public override int? OperationID 
			{
				get{ return SESSION_NOTIFIER; }
			}
			
			public virtual string UniqueID {
				get{ return uniqueID; }

				set{
					this.uniqueID = value;
				}
			}

			
			public virtual int? SessionStateID {
				get{ return sessionStateID; }

				set{
					this.sessionStateID = value;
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
		}
	
}
