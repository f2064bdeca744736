/*
 * Declares the untyped contract that formats implement: turning a value into text or bytes and
 * back, given the property and owning class as context.
 */
using GalviNia.logger;
using System;

namespace GalviNia.encode.format{
public abstract class BaseFormat
{
	protected BaseFormat()
		{
		}
	
		public abstract object decode(string text, Property property, Type instanceClass);

		public abstract string encode(object value, Property property, Type instanceClass);
		
		public abstract object decodeBytes(byte[] bytes, Property property, Type clazz);

		public abstract byte[] encodeBytes(object value, Property property, Type clazz);
	}
}
