using System;

namespace TorneLor.utils
{
	/// <summary>
	/// Class CompareUtils
	///
	/// 
	/// </summary>
public sealed class CompareUtils
{
public static bool areEquals(object o1, object o2)
{
	return compare(0, o1, o2) == 0;
}

	/// <summary>
	/// Compare objects if first object is null returns true
	/// </summary>
	/// <param name="o1"></param>
	/// <param name="o2"></param>
	/// <returns></returns>

public static bool areEqualsOverNullMaster(object o1, object o2)
{
	if (o1 == null)
	{
		return true;
	}
	return compare(0, o1, o2) == 0;
}


/// <summary>
/// Compare two objects, if one is null but not both is the smaller  
/// </summary>
/// <param name="result"></param>
/// <param name="o1"></param>
/// <param name="o2"></param>
/// <returns>
/// 0  if two objects are equals null is the smaller.</returns>
public static int compare(int result, object o1, object o2)
{
	if (result != 0)
	{
		return result;
	}

	if (o1 == o2)
	{
		result = 0;
	}
	else if ((o1 == null && o2 == null))
	{
		result = 0;
	}
	else if (o1 == null && o2 != null)
	{
		result = -1;
	}
	else if (o2 == null && o1 != null)
	{
		result = 1;
	}
	else
	{
		try
		{
			IComparable c1 = (IComparable)o1;
			IComparable c2 =(IComparable)o2;
			result = c1.CompareTo(c2);
		}
		catch (Exception e)
		{
			// Values that are not IComparable, or of mismatched types, compare as -1 and so are
			// never equal.
			result = -1;
		}
	}

	return result;
}
}
}
