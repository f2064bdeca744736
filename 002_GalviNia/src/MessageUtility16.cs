/*
 * Implements IMessageUtility for a 16-bit width. Each public j-prefixed method forwards its string
 * unchanged to the matching native function in GalviNiaJNI16.dll and returns that function's
 * string. Bits and UUID are fixed at 16 and 2. getEncoder takes all three field encoders and
 * returns the one that fits this utility.
 */
using System.Runtime.InteropServices;
using GalviNia.encode.annotation;

namespace GalviNia {
	namespace message {
		public sealed class MessageUtility16 : IMessageUtility {


			/// <summary>
			/// These bindings load the same GalviNiaJNI16.dll as MessageUtilityP, so both utilities
			/// reach the same native functions.
			/// </summary>
			[DllImport("GalviNiaJNI16.dll")]
			private static extern string escape(string text);

			[DllImport("GalviNiaJNI16.dll")]
			private static extern string descape(string text);

			[DllImport("GalviNiaJNI16.dll")]
			private static extern string bin2text(string bin);

			[DllImport("GalviNiaJNI16.dll")]
			private static extern string text2bin(string text);

			[DllImport("GalviNiaJNI16.dll")]
			private static extern string sms2text(string sms);

			[DllImport("GalviNiaJNI16.dll")]
			private static extern string text2sms(string text);

			public string jescape(string text) {
				return MessageUtility16.escape(text);
			}
			public string jdescape(string text) {
				return MessageUtility16.descape(text);
			}
			public string jbin2text(string text) {
				return MessageUtility16.bin2text(text);
			}
			public string jtext2bin(string text) {
				return MessageUtility16.text2bin(text);
			}
			public string jsms2text(string sms) {
				return MessageUtility16.sms2text(sms);
			}
			public string jtext2sms(string text) {
				return MessageUtility16.text2sms(text);
			}


			public int Bits {
				get {
					return 16;
				}
			}

			public int UUID {
				get {
					return 2;
				}
			}

			/// <summary>
			/// Returns encoder16 when it is non-null and otherwise falls back to encoder. encoderP
			/// is never returned.
			/// </summary>
			public IFieldEncoder getEncoder(IEncoder encoder, IEncoder16 encoder16, IEncoderP encoderP) {
				if (encoder16 != null) {
					return encoder16;
				}
				return encoder;
			}

		}

	}
}
