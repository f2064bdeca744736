namespace FidoUniversal.domain
{
}
