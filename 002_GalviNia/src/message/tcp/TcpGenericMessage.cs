using System;
using GalviNia.action;
using GalviNia.core;
using GalviNia.encode.annotation;
using GalviNia.application;

namespace GalviNia.message.tcp
{
		/// <summary>
		/// Fallback message with no fields, returned by TcpHeader.GenericMessage.
		/// </summary>
		public class TcpGenericMessage : TcpMessage
		{
					
			public override int? OperationID 
			{
				get{ return Message<TcpHeader, TcpMessage>.GENERIC; }
			}
			
			/// <summary>
			/// Gets the core response to this message.
			/// </summary>
			/// <returns>The core response.</returns>
			/// <param name="instance">Gateway instance.</param>
			public override IResponse getCoreResponse(CoreInstance instance){
				// Both response builders throw, so this message must not be dispatched for a
				// response.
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
