using System;

namespace GalviNia.encode.annotation
{
	/// <summary>
	/// Marks a field as an encoder field.
	/// This annotation is assigned to one of the fields belonging of the Message prototype,
	/// when the field is a bitfield then its size <b>must</b> be specified using the Bits attribute.
	/// The size of a non bitfield is managed by the Message in according with encoding machinery.
	/// </summary>
	public class IFieldEncoder : Attribute
	{

		/// <summary>
		/// -1 means no explicit order has been set.
		/// </summary>
		public int Order { get; set; } = -1;
		public bool Exclude { get; set; }
		public string MaskOf { get; set; } = ""; // default
		public bool Pressure { get; set; }
		public bool Now { get; set; }
		public Type Reference { get; set; }
		public string SizeOf { get; set; } = ""; // default
		/// <summary>
		/// Must be set for bitfields. It is unused for fields whose size comes from the type.
		/// </summary>
		public int Bits { get; set; }
		public bool JniDependentBits { get; set; }
		/// <summary>
		/// StringFormat.encodeBytes uses this as the byte limit, terminator included.
		/// </summary>
		public int MaxByteSize { get; set; }
		public bool BinaryFiller { get; set; }
		/// <summary>
		/// -1 is the default and means no device type is given.
		/// </summary>
		public int DeviceType { get; set; } = -1; // default
		public bool Blow { get; set; } = true; // default
	}
}
