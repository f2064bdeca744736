/*
 * Tests cable codes: 305 and 306 each have their own check, the combined check accepts either, and
 * a null cable gives false for all three.
 */
namespace FidoUniversal.utility
{
    public sealed class IFidoWorkaround
    {
        public static bool isG2OCableDummyCommon(int? cable)
        {
            return isG2OIntensiveCableWithDummyCommon(cable) || isG2OIntensiveCableWithMixedCommon(cable);
        }

        public static bool isG2OIntensiveCableWithMixedCommon(int? cable)
        {
            return cable != null && cable.Value == 306;
        }

        public static bool isG2OIntensiveCableWithDummyCommon(int? cable)
        {
            return cable != null && cable.Value == 305;
        }
    }

}
