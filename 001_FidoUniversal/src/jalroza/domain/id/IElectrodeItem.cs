/*
 * Names electrode materials from the IDX.Electrode string array and checks whether a code is one
 * of the three known materials.
 */
using System;

using IResourceBundleContext = TorneLor.bundle.IResourceBundleContext;

namespace FidoUniversal.jalroza.domain.id
{

	public sealed class IElectrodeItem
	{
		public const int UNKNOWN = 0;
		public const int SILVER = 1;
		public const int TITANIUM = 2;
		public const int COPPER = 3;

		public static string getName(int? electrode, IResourceBundleContext bundle)
		{

			// Index 0 is the fallback for null and unknown codes. Known codes use their own value
			// as the index, and the chosen text is lowercased.
			string result = bundle.getStringArray("IDX.Electrode", 0);
			if (electrode != null)
			{
				switch (electrode.Value)
				{
					case SILVER:
						result = bundle.getStringArray("IDX.Electrode", 1);
						break;
					case TITANIUM:
						result = bundle.getStringArray("IDX.Electrode", 2);
						break;
					case COPPER:
						result = bundle.getStringArray("IDX.Electrode", 3);
						break;
				}
			}
			return result.ToLower();
		}

		public static bool isKnownElectrode(int? electrode)
		{
			return (electrode != null) && ((electrode == SILVER) || (electrode == TITANIUM) || (electrode == COPPER));
		}

	}
}
