/*
 * Measurement item exposing nullable min, average, max and value readings, a copy and a settable
 * offset.
 */
using FidoUniversal.jalroza.util;

namespace FidoUniversal.jalroza.domain
{
    public interface IMeasureValueItem
    {
        double? MinValue { get; }

        double? AvgValue { get; }

        double? MaxValue { get; }

        double? Value { get; }

        IMeasureValueItem copy();

        long Offset { get; set; }
    }
}
