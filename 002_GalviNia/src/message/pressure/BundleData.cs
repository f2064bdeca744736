/*
 * Abstract base for bundle payloads, defining BUNDLE_EVENT as 1.
 */
namespace GalviNia.message.pressure {
	
	public abstract class BundleData {
		
		public const int BUNDLE_EVENT = 1;
		
	}

}
