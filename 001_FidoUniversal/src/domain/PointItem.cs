/*
 * Placeholder class with no fields; its constructor does nothing.
 */
namespace FidoUniversal.domain
{
    class PointItem
    {
        public PointItem()
        {

        }
    }
}
