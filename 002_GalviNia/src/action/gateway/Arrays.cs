/*
 * Static helpers that copy a prefix or a range of an array and fill all or part of one.
 */
namespace GalviNia.action.gateway
{
	using System;

	internal static class Arrays
	{
		/// <summary>
		/// newLength must not exceed original.Length, because Array.Copy reads that many elements
		/// from it.
		/// </summary>
		internal static T[] CopyOf<T>(T[] original, int newLength)
		{
			T[] copy = new T[newLength];
			Array.Copy(original, copy, newLength);
			return copy;
		}

		/// <summary>
		/// toIndex is exclusive: from 2 to 5 copies the 3 elements at 2, 3 and 4.
		/// </summary>
		internal static T[] CopyOfRange<T>(T[] original, int fromIndex, int toIndex)
		{
			int length = toIndex - fromIndex;
			T[] copy = new T[length];
			Array.Copy(original, fromIndex, copy, 0, length);
			return copy;
		}

		internal static void Fill<T>(T[] array, T value)
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = value;
			}
		}

		internal static void Fill<T>(T[] array, int fromIndex, int toIndex, T value)
		{
			for (int i = fromIndex; i < toIndex; i++)
			{
				array[i] = value;
			}
		}
	}
}
