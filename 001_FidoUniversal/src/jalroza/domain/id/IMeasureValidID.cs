/*
 * Validity codes. isValid is true only for VALID, so null, PENDING, AUTO and the rest all count as
 * invalid.
 */
namespace FidoUniversal.jalroza.domain.id
{
	public class IMeasureValidID
	{
		public const int NOT_VALID = 0;
		public const int VALID = 1;
		public const int PENDING = 2;
		public const int NOT_DEFINED = 3;
		public const int AUTO = 4;

		public static bool isValid(int? measureValidID)
		{
			if (measureValidID == null)
			{
				return false;
			}

			int value = (int)measureValidID;

			return VALID == value;
		}
	}
}
