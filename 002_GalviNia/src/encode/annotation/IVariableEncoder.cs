/*
 * Attribute for classes only, not inherited by subclasses, carrying one Name that is empty by
 * default.
 */
using System;

namespace GalviNia.encode.annotation
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class IVariableEncoder : Attribute
	{
		public string Name { get; set; } = "";
	}
}
