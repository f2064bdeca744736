/*
 * Declares a class with no members of its own.
 */
namespace FidoUniversal.domain
{
    public class BaseItem
    {

    }
}
