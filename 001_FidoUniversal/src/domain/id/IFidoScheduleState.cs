/*
 * Integer codes 0 to 6 for a schedule's state: unknown, scheduled, completed, in progress,
 * aborted, confirmed or incomplete.
 */
namespace FidoUniversal.domain.id
{
    public sealed class IFidoScheduleState
    {
        public const int UNKNOWN = 0;

        public const int SCHEDULED = 1;

        public const int COMPLETED = 2;

        public const int ON_PROGRESS = 3;

        public const int ABORTED = 4;

        public const int CONFIRMED = 5;

        public const int INCOMPLETED = 6;
    }
}
