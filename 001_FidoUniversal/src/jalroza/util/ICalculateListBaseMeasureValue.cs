/*
 * Contract for a calculation run through one parameterless execute call.
 */
using FidoUniversal.jalroza.domain;

namespace FidoUniversal.jalroza.util
{
    public interface ICalculateListBaseMeasureValue
    {
        void execute();
    }
}
