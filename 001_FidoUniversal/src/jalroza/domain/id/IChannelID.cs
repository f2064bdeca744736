/*
 * Maps channel constants to toDA IDs: 1 and 2 pass through, and anything else, including
 * BOTH_CHANNELS, gives -1.
 */
namespace FidoUniversal.jalroza.domain.id
{

	public sealed class IChannelID
	{
		public const int BOTH_CHANNELS = 0;

		public const int FIRST_CHANNEL = 1;

		public const int SECOND_CHANNEL = 2;

		public static int toDA(int id)
		{
			int daID = -1;

			switch (id)
			{
				case FIRST_CHANNEL:
					daID = 1;
					break;
				case SECOND_CHANNEL:
					daID = 2;
					break;
			}

			return daID;
		}

	}

}
