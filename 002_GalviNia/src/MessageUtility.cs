/*
 * Implements IMessageUtility for an 8-bit width. The jescape, jdescape and SMS conversion methods
 * pass their string to static native functions in GalviNiaJNI.dll and return the result. Bits and
 * UUID are fixed constants, 8 and 1. getEncoder chooses which field encoder callers use.
 */
using System.Runtime.InteropServices;
using GalviNia.encode.annotation;

namespace GalviNia {
	namespace message {
		public sealed class MessageUtility : IMessageUtility {


			/// <summary>
			/// The native library is resolved on the first call, not when the class loads, so a
			/// missing DLL or entry point only shows up then, as DllNotFoundException or
			/// EntryPointNotFoundException.
			/// </summary>
			[DllImport("GalviNiaJNI.dll")]
			private static extern string escape(string text);

			[DllImport("GalviNiaJNI.dll")]
			private static extern string descape(string text);

			[DllImport("GalviNiaJNI.dll")]
			private static extern string bin2text(string bin);

			[DllImport("GalviNiaJNI.dll")]
			private static extern string text2bin(string text);

			[DllImport("GalviNiaJNI.dll")]
			private static extern string sms2text(string sms);

			[DllImport("GalviNiaJNI.dll")]
			private static extern string text2sms(string text);

			public string jescape(string text) {
				return MessageUtility.escape(text);
			}
			public string jdescape(string text) {
				return MessageUtility.descape(text);
			}
			public string jbin2text(string text) {
				return "";
			}
			public string jtext2bin(string text) {
				return "";
			}
			public string jsms2text(string sms) {
				return MessageUtility.sms2text(sms);
			}
			public string jtext2sms(string text) {
				return MessageUtility.text2sms(text);
			}

			public int Bits {
				get {
					return 8;
				}
			}

			public int UUID {
				get {
					return 1;
				}
			}

			/// <summary>
			/// Always returns encoder, even when encoder16 or encoderP is non-null, so this utility
			/// never selects a wider encoder; if encoder is null, the result is null.
			/// </summary>
			public IFieldEncoder getEncoder(IEncoder encoder, IEncoder16 encoder16, IEncoderP encoderP) {
				return encoder;
			}

		}

	}
}
