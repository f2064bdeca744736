/*
 * Defines the lifecycle codes of an activity as plain consecutive ints from 0 to 6, and turns a
 * code into the upper-case label used for display. Because these are ordinary values and not bit
 * flags, a status holds exactly one of them and is compared with equality, not masked.
 */
namespace GalviNia.message.id
{
    public sealed class IActivityStatus
    {
        public const int ACTIVITY_STATUS_SCHEDULED = 0;
        public const int ACTIVITY_STATUS_ON_PROGRESS = 1;
        public const int ACTIVITY_STATUS_RESCHEDULED = 2;
        public const int ACTIVITY_STATUS_SUCCESS = 3;
        public const int ACTIVITY_STATUS_FAILURE = 4;
        public const int ACTIVITY_STATUS_TIMEOUT = 5;
        public const int ACTIVITY_STATUS_CANCELLED = 6;

        /// <summary>
        /// Maps a nullable status code to its label through a switch on the constants above. For
        /// example, 4 gives "FAILURE" and 1 gives "ON-PROGRESS", with a hyphen. Null, negative
        /// values and anything above 6 fall through and return "UNKNOWN".
        /// </summary>
        public static string getText(int? status)
        {
            // This default covers both a null argument and a code that no case matches, so the
            // method never returns null.
            string textStatus = "UNKNOWN";
            if (status.HasValue)
            {
                switch (status.Value)
                {
                    case ACTIVITY_STATUS_SCHEDULED:
                        textStatus = "SCHEDULED";
                        break;
                    case ACTIVITY_STATUS_ON_PROGRESS:
                        textStatus = "ON-PROGRESS";
                        break;
                    case ACTIVITY_STATUS_RESCHEDULED:
                        textStatus = "RESCHEDULED";
                        break;
                    case ACTIVITY_STATUS_SUCCESS:
                        textStatus = "SUCCESS";
                        break;
                    case ACTIVITY_STATUS_FAILURE:
                        textStatus = "FAILURE";
                        break;
                    case ACTIVITY_STATUS_TIMEOUT:
                        textStatus = "TIMEOUT";
                        break;
                    case ACTIVITY_STATUS_CANCELLED:
                        textStatus = "CANCELLED";
                        break;
                    default:
                        break;
                }
            }
            return textStatus;
        }
    }
}
