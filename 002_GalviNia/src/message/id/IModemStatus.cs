/*
 * Plain integer modem status codes, with unknown as zero.
 */
namespace GalviNia.message.id
{
    public sealed class IModemStatus
    {
        public const int STATUS_UNKNOWN = 0;
        public const int STATUS_ERROR = 1;
    }
}
