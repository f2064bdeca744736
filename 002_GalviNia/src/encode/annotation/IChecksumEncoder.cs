/*
 * Field attribute that names a checksum algorithm type, by default the one named
 * GalviNia.crc.CRC32, and has a binary-only flag.
 */
using System;

namespace GalviNia.encode.annotation
{
	[AttributeUsage(AttributeTargets.Field)]
	public class IChecksumEncoder : Attribute
	{
		public bool OnlyBinary { get; set; }
		public Type Algorithm { get; set; } = Type.GetType("GalviNia.crc.CRC32");

	}
}
