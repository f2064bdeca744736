/*
 * Handles signed bytes: text goes through sbyte.Parse, which throws on bad or out-of-range input,
 * and bytes are decoded by reinterpreting the first byte, so 0xFF decodes to -1.
 */
using System;

namespace GalviNia.encode.format{
	public class ByteFormat : BaseFormat<sbyte?>
	{
	
		public override sbyte? decodeText(string text)
		{
			return new sbyte?(sbyte.Parse(text));
		}

		public override string encodeValue(sbyte? value)
		{
			if (value==null)
			{
				return null;
			}
			return value.ToString();
		}
		
		public override sbyte? decodeBytes(byte[] text, Property property)
		{
			return new sbyte?((sbyte)text[0]);
		}

		public override byte[] encodeBytes(sbyte? value, Property property)
		{
			if (value==null)
			{
				return null;
			}
			// Reinterprets the value as a raw byte, so -1 gives 0xFF, matching decodeBytes.
			return new byte [1]{ unchecked((byte)value.Value)};
		}
	}
}
