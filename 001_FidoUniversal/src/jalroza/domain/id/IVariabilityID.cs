/*
 * Variability levels with predicates and localized names; DEFAULT is the NULL constant, whose
 * value is 0.
 */
using System;

using IResourceBundleContext = TorneLor.bundle.IResourceBundleContext;

namespace FidoUniversal.jalroza.domain.id
{
	
	public sealed class IVariabilityID
	{
		public const int NULL = 0;
		public const int LOW = 1;
		public const int MEDIUM = 2;
		public const int HIGH = 3;

		public static readonly int? DEFAULT = Convert.ToInt32(NULL);


		/// <summary>
		/// NULL here is the constant 0, not C# null. A null argument compares unequal to both 0 and
		/// 1, so it gives false.
		/// </summary>
		public static bool isLowOrNull(int? variabilityID)
		{
			return (variabilityID == NULL) || (variabilityID == LOW);
		}

		public static bool isMedium(int? variabilityID)
		{
			return (variabilityID != null) && (variabilityID == MEDIUM);
		}

		public static bool isHigh(int? variabilityID)
		{
			return (variabilityID != null) && (variabilityID == HIGH);
		}

		public static string getName(int? variabilityID, IResourceBundleContext bundle)
		{
			// The index is the level plus one, e.g. MEDIUM reads entry 3; null or unknown levels
			// keep entry 0.
			string result = bundle.getStringArray("IDX.Variabilities", 0);
			if (variabilityID != null)
			{
				switch (variabilityID.Value)
				{
					case NULL:
						result = bundle.getStringArray("IDX.Variabilities", 1);
						break;
					case LOW:
						result = bundle.getStringArray("IDX.Variabilities", 2);
						break;
					case MEDIUM:
						result = bundle.getStringArray("IDX.Variabilities", 3);
						break;
					case HIGH:
						result = bundle.getStringArray("IDX.Variabilities", 4);
						break;
				}
			}
			return result;
		}
	}
}
