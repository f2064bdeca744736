/*
 * Field attribute describing a collection field: its size, element type, loop and mask names, and
 * its collection type. The collection type defaults to System.Collections.IList, and the mask is
 * required by default.
 */
using System;

namespace GalviNia.encode.annotation
{
	[AttributeUsage(AttributeTargets.Field)]
	public class ICollectionEncoder : Attribute
	{
		public int Size { get; set; }
		public Type Value { get; set; }
		public string Loop { get; set; } = ""; // default
		public string Mask { get; set; } = ""; // default
		public bool RequireMask { get; set; } = true; // default
		public Type Collection { get; set; } = Type.GetType("System.Collections.IList");

	}
}
