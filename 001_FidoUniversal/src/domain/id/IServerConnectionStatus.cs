/*
 * Two independent code sets: a status result (0 to 2) and a connection's progress (0 to 3). The
 * same number means different things in each set.
 */
namespace FidoUniversal.domain.id
{
    public sealed class IServerConnectionStatus
    {
        public const int STATUS_UNKNOWN = 0;

        public const int STATUS_SUCCESS = 1;

        public const int STATUS_ERROR = 2;


        public const int CONNECTION_NOT_STARTED = 0;

        public const int CONNECTION_ON_PROGRESS = 1;

        public const int CONNECTION_SUCCESS = 2;

        public const int CONNECTION_ERROR = 3;
    }
}
