/*
 * Message helpers: a bit count, an identifier, encoder selection from three encoder attribute
 * kinds and several string-to-string conversions.
 */
namespace GalviNia.message
{
	using GalviNia.encode.annotation;

	public interface IMessageUtility
	{
		int Bits { get; }

		int UUID { get; }

		IFieldEncoder getEncoder(IEncoder encoder, IEncoder16 encoder16, IEncoderP encoderP);

		string jescape(string text);

		string jdescape(string text);

		string jbin2text(string bin);

		string jtext2bin(string text);

		string jsms2text(string sms);

		string jtext2sms(string text);
	}
}
