/*
 * Field attribute that takes every setting from IFieldEncoder and adds none.
 */
using System;

namespace GalviNia.encode.annotation
{
	[AttributeUsage(AttributeTargets.Field)]
	public class IEncoder16 : IFieldEncoder
	{
	}
}
