/*
 * Base for chart samples, each of which reports its time as a long.
 */
namespace FidoUniversal.jalroza.domain
{
    public abstract class ISampleDate
    {
        public abstract long getDateTime();
    }
}
