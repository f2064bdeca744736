/*
 * Integer codes for an action's state: started, ended in success or error, and sent.
 */
namespace FidoUniversal.domain.id
{
    public sealed class IFidoActionState
    {
        public const int STARTED = 0;

        public const int SUCCESS_TERMINATED = 1;

        public const int ERROR_TERMINATED = 2;

        public const int SENT = 3;
    }
}
