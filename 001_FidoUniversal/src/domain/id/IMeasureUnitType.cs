/*
 * Two separate code sets: the physical type of a measure (0 to 2) and the unit used to display it
 * (0 to 3). The numbers overlap, so a value must be read against the right set.
 */
namespace FidoUniversal.domain.id
{
    public class IMeasureUnitType
    {
        public const int TYPE_VOLTAGE = 0;

        public const int TYPE_CURRENT = 1;

        public const int TYPE_MILLICURRENT = 2;


        public const int DISPLAY_MILLIVOLT = 0;

        public const int DISPLAY_VOLT = 1;

        public const int DISPLAY_AMPERE = 2;

        public const int DISPLAY_MILLAMPERE = 3;
    }
}
