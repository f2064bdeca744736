/*
 * Checksum contract producing a value of type T from either a string or a byte array.
 */
namespace GalviNia.crc
{
	public interface IChecksumAlgorithm<T>
	{
		T calculate(string text);

		T calculate(byte[] bytes);
	}
}
