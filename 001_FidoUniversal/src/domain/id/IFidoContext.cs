/*
 * Integer codes for the app's working context; the test context is 10, set apart from 0 to 3.
 */
namespace FidoUniversal.domain.id
{
    public class IFidoContext
    {
        public const int OPERATOR = 0;

        public const int TELECONTROL = 1;

        public const int PRESSURE = 2;

        public const int NO_DEVICE = 3;


        public const int TEST = 10;
    }
}
