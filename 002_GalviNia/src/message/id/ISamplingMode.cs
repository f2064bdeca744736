using System;

namespace GalviNia.message.id
{
    /// <summary>
    /// Enumerador que define o range de modos de amostragem
    /// </summary>
    public static class ISamplingMode
    {

        /// <summary>
        /// Range minimo para modo de amostragem comum
        /// </summary>
        public const int SAMPLING_MODE_COMMON_MIN = 1;
        /// <summary>
        /// Range maximo para modo de amostragem comum
        /// </summary>
        public const int SAMPLING_MODE_COMMON_MAX = 255;
        /// <summary>
        /// Range minimo para modo de amostragem intensivo
        /// </summary>
        public const int SAMPLING_MODE_INTENSIVE_MIN = 1;
        /// <summary>
        /// Range maximo para modo de amostragem intensivo
        /// </summary>
        public const int SAMPLING_MODE_INTENSIVE_MAX = 25;

    }
}
