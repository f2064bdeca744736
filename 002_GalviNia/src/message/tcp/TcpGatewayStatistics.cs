using System;
using GalviNia.encode.annotation;
using GalviNia.action;
using GalviNia.core;
using GalviNia.message.common;
using GalviNia.application;

namespace GalviNia.message.tcp
{
		/// <summary>
		/// Carries gateway statistics as a single class-encoded field.
		/// </summary>
		public class TcpGatewayStatistics : TcpMessage
		{

			[IClassEncoder]
			[IEncoder(Order = 1)]
			private BridgeStatistics statistics;
					
			public override int? OperationID 
			{
				get{ return GATEWAY_STATISTICS; }
			}
			
			public virtual BridgeStatistics Statistics {
				get{ return statistics; }
				
				set{
					this.statistics = value;
				}
			}
					
			/// <summary>
			/// Gets the core response to this message.
			/// </summary>
			/// <returns>The core response.</returns>
			/// <param name="instance">Gateway instance.</param>
			public override IResponse getCoreResponse(CoreInstance instance){
				// Both response builders throw, so this message must not be passed to response
				// dispatch.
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
