/*
 * Holds an optional number and a text, settable only through the constructor.
 */
namespace GalviNia.utility
{
	public class ManifestValue
	{
		private int? Value {get; set;}
		private string Text {get; set;}

		public ManifestValue()
		{
		}

		public ManifestValue(int? value, string text)
		{
			Value = value;
			Text = text;
		}
	}
}
