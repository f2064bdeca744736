/*
 * Registration status codes start at 1, so an unset int field (0) matches no status.
 */
namespace FidoUniversal.domain.id
{
    public sealed class IRegistrationStatus
    {
        public const int PENDING = 1;

        public const int REGISTERED = 2;

        public const int NOT_REGISTERED = 3;
        
        public const int UNAUTHORIZED = 4;

        public const int BANNED = 5;
    }
}
