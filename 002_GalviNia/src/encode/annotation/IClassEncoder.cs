/*
 * Field attribute that gives a factory type and factory key for encoding a field, plus a mask,
 * which is required by default.
 */
using System;

namespace GalviNia.encode.annotation
{
	[AttributeUsage(System.AttributeTargets.Field)]
	public class IClassEncoder : Attribute
	{
		public Type Factory { get; set; }
		public string Mask { get; set; } = ""; // default
		public bool RequireMask { get; set; } = true; // default
		public string FactoryKey { get; set; } = ""; // default

	}
}
