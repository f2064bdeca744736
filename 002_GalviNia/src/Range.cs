using System;

namespace GalviNia {
	namespace message {
		/// <summary>
		/// A range entity to be used to check the limits of a matrix selected by the user.
		/// </summary>
		public class Range {

			/// <summary>
			/// The first value
			/// </summary>
			private int? start;

			/// <summary>
			/// The second value.
			/// </summary>
			private int? end;

			/// <summary>
			/// first value
			/// </summary>
			public virtual int? Start {
				get {
					return start;
				}
				set {
					this.start = value;
				}
			}

			/// <summary>
			/// Second value
			/// </summary>
			public virtual int? End {
				get {
					return end;
				}
				set {
					this.end = value;
				}
			}

			/// <summary>
			/// Checks if the range is valid
			/// </summary>
			public virtual bool ValidRange {
				// Only checks that both ends are non-null. No order is enforced, so Start 5, End 2
				// still counts as valid.
				get {
					return this.start != null && this.end != null;
				}
			}
		}
	}
}
