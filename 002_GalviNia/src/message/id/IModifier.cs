/*
 * Modifier flags, each built by BitMask.getIntBit from an index between 1 and 8. They are static
 * readonly rather than const, so they are computed when the type initializes and cannot be used as
 * switch case labels.
 */
using TorneLor.utility;

namespace GalviNia.message.id
{
    public static class IModifier
    {

        public static readonly int MODIFIER_GET = BitMask.getIntBit(1);
        public static readonly int MODIFIER_SET = BitMask.getIntBit(2);
        public static readonly int MODIFIER_VERIFY = BitMask.getIntBit(3);
        public static readonly int MODIFIER_EXECUTE = BitMask.getIntBit(4);
        public static readonly int MODIFIER_DELETE = BitMask.getIntBit(5); // obsoleto
        public static readonly int MODIFIER_SCHEDULE = BitMask.getIntBit(6); // obsoleto
        public static readonly int MODIFIER_CANCEL = BitMask.getIntBit(7); // obsoleto
        public static readonly int MODIFIER_PAGE2 = BitMask.getIntBit(8); // obsoleto
    }
}
