using GalviNia.encode.annotation;

namespace GalviNia {
	namespace message {
		/// <summary>
		/// Top class for all Messages for this service.
		/// To inherit from this class is necessary to create
		/// a final message class, and specify
		/// the message classes that it will manage.
		/// </summary>
		public abstract class Message<H, M> where H : Header<M, H> where M : Message<H, M> {

			/// <summary>
			/// The header of the message
			/// </summary>
			[IEncoder(Exclude = true)]
			public H header;

			/// <summary>
			/// The operation ID associated to message.
			/// </summary>
			public abstract int? OperationID { get; }

			/// <summary>
			/// The Message ID associated to messageFormat.
			/// </summary>
			public abstract int? MessageFormatID { get; }

			/// <summary>
			/// This auto-property has its own storage, separate from the public header field. Only
			/// that field is excluded from encoding.
			/// </summary>
			public H Header { get; set; }

			/// <summary>
			/// GENERIC and EXIT are compared against OperationID values. They are static, not
			/// const, so they can be reassigned.
			/// </summary>
			public static int GENERIC = 0;
			public static int EXIT = 1;
		}

	}

}
