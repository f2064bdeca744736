namespace GalviNia {
	namespace message {
		/// <summary>
		/// A byte array wrapper made to fix a few things in the code.
		/// </summary>
		public class ByteArray {
			/// Bytes to wrap
			private byte[] bytes;

			public ByteArray() {
			}

			/// <summary>
			/// Stores the caller's array itself, not a copy, so changes made through either
			/// reference are shared.
			/// </summary>
			public ByteArray(byte[] bytes) : this() {
				this.bytes = bytes;
			}

			/// <summary>
			/// The bytes to be wrapped
			/// </summary>
			public virtual byte[] Bytes {
				get {
					return bytes;
				}
				set {
					this.bytes = value;
				}
			}

		}

	}

}
