/*
 * Two sampler info flags, built by BitMask.getIntBit from indices 1 and 2.
 */
using GalviNia.message.id;
using TorneLor.utility;

namespace GalviNia.message.id
{
    public static class ISamplerInfo
    {
        /**
         * Sampler mode metrologico.
         */
        public static readonly int MULTIMETER_MODE = BitMask.getIntBit(1);

        /**
         * più avanzato
         */
        public static readonly int MAX_AVG_VALUES = BitMask.getIntBit(2);
    }
}
