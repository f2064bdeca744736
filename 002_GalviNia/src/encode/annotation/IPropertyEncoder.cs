/*
 * Attribute that marks a field and declares no properties of its own.
 */
using System;

namespace GalviNia.encode.annotation
{
	[AttributeUsage(AttributeTargets.Field)]
	public class IPropertyEncoder : Attribute
	{
	}
}
