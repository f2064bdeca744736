/*
 * Tests whether a nullable type-of-use code is the drainage code 8; null gives false.
 */
namespace com.renneto.fido.domain.id
{
    public sealed class IGarritixPointTypeOfUse
	{
		// TYPE OF USE
		public const int TYPE_OF_USE_DRAINAGE = 8;

		public static bool isDrainageTypeOfUse (int? typeOfUse)
		{
			return (typeOfUse != null) && (typeOfUse == TYPE_OF_USE_DRAINAGE);
		}
	}
}
