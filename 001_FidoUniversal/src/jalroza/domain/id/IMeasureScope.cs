/*
 * Names measurement scopes and order scopes from resource arrays; only PCE counts as exhaustive.
 */
using IResourceBundleContext = TorneLor.bundle.IResourceBundleContext;


namespace FidoUniversal.jalroza.domain.id
{
	public sealed class IMeasureScope
	{
		public const int UNKNOWN = 0;
		public const int PCI_1M = 1;
		public const int PCI_3M = 2;
		public const int PCI_1A = 3;
		public const int PCT_1A = 4;
		public const int PCE = 5;

		public static string getName(int measureScope, IResourceBundleContext bundle)
		{
			// Constants 1 to 5 read the entry with the same index; UNKNOWN and any other number
			// keep entry 0.
			string result = bundle.getStringArray("IDX.MeasureScope", 0);

			switch (measureScope)
			{
				case PCI_1M:
					result = bundle.getStringArray("IDX.MeasureScope", 1);
					break;
				case PCI_3M:
					result = bundle.getStringArray("IDX.MeasureScope", 2);
					break;
				case PCI_1A:
					result = bundle.getStringArray("IDX.MeasureScope", 3);
					break;
				case PCT_1A:
					result = bundle.getStringArray("IDX.MeasureScope", 4);
					break;
				case PCE:
					result = bundle.getStringArray("IDX.MeasureScope", 5);
					break;
			}

			return result;
		}

		public static string getOrderScopeName(int? measureScope, IResourceBundleContext bundle)
		{
			// The entry-0 lookup is always replaced: PCE reads entry 1, and every other scope,
			// null included, reads entry 2.
			string result = bundle.getStringArray("IDX.OrderScope", 0);

			if (isExaustive(measureScope))
			{
				result = bundle.getStringArray("IDX.OrderScope", 1);
			}
			else
			{
				result = bundle.getStringArray("IDX.OrderScope", 2);
			}

			return result;
		}

		public static bool isExaustive(int? scope)
		{
			// Null, UNKNOWN and every scope other than PCE give false.
			return (scope != null) && (scope == PCE);
		}
	}

}
