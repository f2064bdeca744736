using System;
using GalviNia.action;
using GalviNia.core;
using GalviNia.encode.annotation;
using GalviNia.application;

namespace GalviNia.message.tcp
{
		/// <summary>
		/// Exit message that carries no fields; neither a core nor an application response is
		/// produced for it.
		/// </summary>
		public class TcpExitMessage : TcpMessage
		{
					
			public override int? OperationID 
			{
				get{ return Message<TcpHeader, TcpMessage>.EXIT; }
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
