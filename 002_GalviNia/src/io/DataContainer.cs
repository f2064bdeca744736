/*
 * Accumulator used by the searches: append values, reseed, and read the length and result.
 */
using TorneLor.utility;

namespace GalviNia.io
{
	internal abstract class DataContainer<I>
	{
		public abstract void clear(I data);
		public abstract void appendData(int value);

		public abstract int Length {get;}
		public abstract I Result {get;}
	}
}
