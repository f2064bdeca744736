/*
 * Contact mode codes 0 to 5; GatewayAccount maps its scope masks onto four of them.
 */
namespace GalviNia.message.id
{
	public static class IContactMode
	{
		public const int UNKNOW = 0;

		public const int GSM = 1;

		public const int GPRS = 2;

		public const int COM = 3;

		public const int ZIGBEE = 4;

		public const int SMS = 5;
	}
}
