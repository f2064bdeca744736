namespace GalviNia.message.id
{
    /// <summary>
    /// Enumerador que define os graus de variabilidade de fontes de energia
    /// </summary>
    public static class IVariability
    {
        /// <summary>
        /// Variabilidade desconhecida
        /// </summary>
        public const int VARIABILITY_UNKNOW = 0;
        /// <summary>
        /// Variabilidade baixa
        /// </summary>
        public const int VARIABILITY_LOW = 1;
        /// <summary>
        /// Variabilidade media
        /// </summary>
        public const int VARIABILITY_MEDIUM = 2;
        /// <summary>
        /// Variabilidade alta
        /// </summary>
        public const int VARIABILITY_HIGH = 3;
    }
}
