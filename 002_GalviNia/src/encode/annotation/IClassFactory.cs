/*
 * Maps an arbitrary key object to a Type.
 */
namespace GalviNia.encode.annotation
{
	using System;

	public interface IClassFactory
	{
		Type getClass(object key);
	}
}
