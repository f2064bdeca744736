/*
 * Cyclic switch type codes 0 to 3, where 0 is the normal type and any other value counts as
 * custom.
 */
using System;


namespace FidoUniversal.domain.id
{
    public sealed class IIbkCyclicSwitchTypeID
    {
        public const int NORMAL = 0;

        public const int RECTIFIER = 1;

        public const int PCR_DIRECT = 2;

        public const int PCR_INVERSE = 3;


        /// <summary>
        /// Null counts as not custom. For example, 2 returns true and 0 returns false.
        /// </summary>
        public static Boolean isCustomType(int? type)
        {
            return type.HasValue && type.Value != NORMAL;
        }
    }
}
