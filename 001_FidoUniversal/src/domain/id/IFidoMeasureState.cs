/*
 * Two codes marking whether a measure has been synchronized: 0 for no, 1 for yes.
 */
namespace FidoUniversal.domain.id
{
    public sealed class IFidoMeasureState
    {
        public const int NOT_SYNCHRONIZED = 0;

        public const int SYNCHRONIZED = 1;
    }
}
