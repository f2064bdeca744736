/*
 * Field attribute describing a dictionary field: its map type (by default
 * System.Collections.IDictionary), its value type, a mask and a value mask. Both masks are
 * required by default.
 */
using System;

namespace GalviNia.encode.annotation
{
	[AttributeUsage(AttributeTargets.Field)]
	public class IMapEncoder : Attribute
	{
		public System.Type Map { get; set; } = System.Type.GetType("System.Collections.IDictionary");
		public string Mask { get; set; } = ""; // default
		public bool RequireMask { get; set; } = true; // default
		public string ValueMask { get; set; } = ""; // default
		public bool RequireValueMask { get; set; } = true; // default
		public Type Value { get; set; }

	}
}
