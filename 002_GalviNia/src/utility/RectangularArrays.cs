/*
 * Builds jagged arrays where every row has the same length: size1 rows of size2 elements, each
 * holding the default value (false or null). A negative size makes array creation throw.
 */
namespace GalviNia.utility
{
	internal static class RectangularArrays
	{
		internal static bool[][] ReturnRectangularBoolArray(int size1, int size2)
		{
			bool[][] newArray = new bool[size1][];
			for (int array1 = 0; array1 < size1; array1++)
			{
				newArray[array1] = new bool[size2];
			}

			return newArray;
		}

		internal static string[][] ReturnRectangularStringArray(int size1, int size2)
		{
			string[][] newArray = new string[size1][];
			for (int array1 = 0; array1 < size1; array1++)
			{
				newArray[array1] = new string[size2];
			}

			return newArray;
		}
	}
}
