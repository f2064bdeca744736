/*
 * Single-bit flags combined with bitwise OR into one device mask. For example, 0x01 | 0x08 = 0x09;
 * test a flag with mask & flag.
 */
namespace FidoUniversal.domain.id
{
    public sealed class IFidoDeviceMask
    {
        public const int ACTIVATE_IOFF_24H = 0x01;

        public const int INSTANT_OFF_CONFIGURABLE = 0x02;

        public const int ENABLE_PBT = 0x4;

        public const int ENABLE_AC = 0x8;

        public const int INVERTED_COUPON_ON_CURRENT = 0x10;
    }
}
