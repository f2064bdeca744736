using FidoUniversal.jalroza.domain.id;

namespace FidoUniversal.domain
{
    /// <summary>
    /// Values of FidoMeasure.MeasureTypeID: a normal (long) measure and a short one.
    /// </summary>
    public enum MeasureType
    {
        Short = IMeasureTypeID.SHORT,
        Normal = IMeasureTypeID.LONG
    }
}
