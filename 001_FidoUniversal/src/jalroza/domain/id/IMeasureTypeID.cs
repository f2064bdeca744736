/*
 * Defines measure type codes and converts them to and from fixed English names and localized names
 * from resource arrays. isFileMeasureType separates SHORT from every other type. parseName finds a
 * type by matching text against getName for each entry of ALL_TYPES.
 */
using System;
using IResourceBundleContext = TorneLor.bundle.IResourceBundleContext;


namespace FidoUniversal.jalroza.domain.id
{

	public sealed class IMeasureTypeID
	{
		public const int UNKNOW = -1;
		public const int SHORT = 0;
		public const int LONG = 1;
		public const int POWER_SUPPLY = 2;
		public const int INSTANT_OFF = 3;
		public const int FIX = 4;

		public static readonly int? DEFAULT = Convert.ToInt32(SHORT);

		/// <summary>
		/// Any non-null value other than SHORT counts, including UNKNOW and numbers with no
		/// constant.
		/// </summary>
		public static bool isFileMeasureType(int? measureTypeID)
		{
			if (measureTypeID == null)
			{
				return false;
			}

			return SHORT != measureTypeID;
		}

		/// <summary>
		/// Sets the lookup order for parseName. UNKNOW is absent, so parseName can never return it.
		/// </summary>
		private static readonly int[] ALL_TYPES = new int[] {SHORT, LONG, POWER_SUPPLY, INSTANT_OFF, FIX};

		/// <summary>
		/// Null and unlisted codes both give an empty string, never null.
		/// </summary>
		public static string getStandardName(int? measureTypeID)
		{
			if (measureTypeID == null)
			{
				return "";
			}

			string result = "";

			if (measureTypeID != null)
			{
				switch (measureTypeID.Value)
				{
					case SHORT:
						result = "SHORT";
						break;
					case LONG:
						result = "LONG";
						break;
					case INSTANT_OFF:
						result = "INSTANT-OFF";
						break;
					case POWER_SUPPLY:
						result = "POWER-SUPPLY";
						break;
					case FIX:
						result = "FIX";
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Matching ignores case and surrounding whitespace, e.g. " long " gives LONG. Null or
		/// unmatched text gives UNKNOW (-1) rather than null, unlike parseName.
		/// </summary>
		public static int? parseStandardName(string name)
		{
			int? result = UNKNOW;

			if (name != null)
			{
				name = name.Trim();

				if (name.Equals("SHORT", StringComparison.OrdinalIgnoreCase))
				{
					result = SHORT;
				}
				else if (name.Equals("LONG", StringComparison.OrdinalIgnoreCase))
				{
					result = LONG;
				}
				else if (name.Equals("INSTANT-OFF", StringComparison.OrdinalIgnoreCase))
				{
					result = INSTANT_OFF;
				}
				else if (name.Equals("POWER-SUPPLY", StringComparison.OrdinalIgnoreCase))
				{
					result = POWER_SUPPLY;
				}
				else if (name.Equals("FIX", StringComparison.OrdinalIgnoreCase))
				{
					result = FIX;
				}
			}
			return result;
		}

		/// <summary>
		/// Compares the text case-insensitively against the localized long name of each type, in
		/// ALL_TYPES order, and returns the first hit. If none matches, the result is null.
		/// </summary>
		public static int? parseName(string text, IResourceBundleContext language)
		{
			int? result = null;
			for (int n = 0; n < ALL_TYPES.Length; n++)
			{
				int type = ALL_TYPES[n];
				if (getName(type, language).Equals(text, StringComparison.OrdinalIgnoreCase))
				{
					result = type;
					break;
				}
			}

			return result;
		}

		public static string getName(int? measureTypeID, IResourceBundleContext bundle)
		{
			// The array index is the type plus one, so LONG reads entry 2. Null or unlisted codes,
			// UNKNOW included, keep entry 0, which is read here through the SHORT constant.
			string result = bundle.getStringArray("IDX.MeasureTypes", SHORT);

			if (measureTypeID != null)
			{
				switch (measureTypeID.Value)
				{
					case SHORT:
						result = bundle.getStringArray("IDX.MeasureTypes", 1);
						break;
					case LONG:
						result = bundle.getStringArray("IDX.MeasureTypes", 2);
						break;
					case POWER_SUPPLY:
						result = bundle.getStringArray("IDX.MeasureTypes", 3);
						break;
					case INSTANT_OFF:
						result = bundle.getStringArray("IDX.MeasureTypes", 4);
						break;
					case FIX:
						result = bundle.getStringArray("IDX.MeasureTypes", 5);
						break;
				}
			}
			return result;
		}

		public static string getShortName(int? measureTypeID, IResourceBundleContext bundle)
		{
			// Same index scheme as getName, applied to the IDX.MeasureTypesShort array.
			string result = bundle.getStringArray("IDX.MeasureTypesShort", SHORT);

			if (measureTypeID != null)
			{
				switch (measureTypeID.Value)
				{
					case SHORT:
						result = bundle.getStringArray("IDX.MeasureTypesShort", 1);
						break;
					case LONG:
						result = bundle.getStringArray("IDX.MeasureTypesShort", 2);
						break;
					case POWER_SUPPLY:
						result = bundle.getStringArray("IDX.MeasureTypesShort", 3);
						break;
					case INSTANT_OFF:
						result = bundle.getStringArray("IDX.MeasureTypesShort", 4);
						break;
					case FIX:
						result = bundle.getStringArray("IDX.MeasureTypesShort", 5);
						break;
				}
			}
			return result;
		}
	}

}
