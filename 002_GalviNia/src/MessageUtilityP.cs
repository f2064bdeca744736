/*
 * Implements IMessageUtility much like MessageUtility16: it binds the same six native functions in
 * GalviNiaJNI16.dll and reports 16 bits. It differs in its UUID, 3, and in its encoder choice.
 * Each j-prefixed method passes its string straight to the native function and returns the result.
 */
using System.Runtime.InteropServices;
using GalviNia.encode.annotation;

namespace GalviNia {
	namespace message {
		public sealed class MessageUtilityP : IMessageUtility {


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
				return MessageUtilityP.escape(text);
			}
			public string jdescape(string text) {
				return MessageUtilityP.descape(text);
			}
			public string jbin2text(string text) {
				return MessageUtilityP.bin2text(text);
			}
			public string jtext2bin(string text) {
				return MessageUtilityP.text2bin(text);
			}
			public string jsms2text(string sms) {
				return MessageUtilityP.sms2text(sms);
			}
			public string jtext2sms(string text) {
				return MessageUtilityP.text2sms(text);
			}

			public int Bits {
				get {
					return 16;
				}
			}

			public int UUID {
				get {
					return 3;
				}
			}

			/// <summary>
			/// Returns encoderP when it is non-null, otherwise encoder, never encoder16. So a null
			/// encoderP with a non-null encoder16 still yields the plain encoder.
			/// </summary>
			public IFieldEncoder getEncoder(IEncoder encoder, IEncoder16 encoder16, IEncoderP encoderP) {
				if (encoderP != null) {
					return encoderP;
				}
				return encoder;
			}

		}

	}
}
