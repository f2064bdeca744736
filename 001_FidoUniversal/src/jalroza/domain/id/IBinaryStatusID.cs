/*
 * Maps int status flags to bool: any non-null value other than 0 counts as true, so 2 is true.
 */
namespace FidoUniversal.jalroza.domain.id
{

	public sealed class IBinaryStatusID
	{
		public const int FALSE = 0;

		public const int TRUE = 1;

		public static bool isTrue(int? status)
		{
			return (status != null) && (status != FALSE);
		}

		public static int getStatus(bool isTrue)
		{
			return isTrue ? TRUE : FALSE;
		}

	}

}
