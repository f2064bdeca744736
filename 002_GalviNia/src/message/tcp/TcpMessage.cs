using GalviNia.action;
using GalviNia.core;
using GalviNia.encode.annotation;
using GalviNia.application;

namespace GalviNia.message.tcp
{
		/// <summary>
		/// Base for all TCP messages; the constants below are the operation IDs written into the
		/// header.
		/// </summary>
		public abstract class TcpMessage : Message<TcpHeader, TcpMessage>
		{
			public const int REGISTRATION = 300;

			/// <summary>
			/// Unlike the 300-range IDs, this one is 101.
			/// </summary>
			public const int DEVICE_CONNECTION = 101;

			public const int TRANSPORT_MESSAGE = 302;
			
			public const int RETRIEVE_MESSAGE = 303;
			
			public const int GATEWAY_STATISTICS = 304;

			public const int LOGGING = 305;

			public const int SESSION_NOTIFIER = 306;

			public const int DELIVER_SMS = 307;
			
			/// <summary>
			/// Gets the core response to this message.
			/// </summary>
			/// <returns>The core response.</returns>
			/// <param name="instance">Gateway instance.</param>
			public abstract IResponse getCoreResponse(CoreInstance instance);

			/// <summary>
			/// Gets the application response to this message.
			/// </summary>
			/// <returns>The application response.</returns>
			/// <param name="instance">Application instance.</param>
			public abstract IResponse getApplicationResponse(ApplicationInstance instance);
					
			/// <summary>
			/// Format ID 4 matches the value TcpTransportMessage assigns to a TcpHeader payload.
			/// </summary>
			public override int? MessageFormatID {
				get{ return 4; }
			}					
		}
	
}
