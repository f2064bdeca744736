namespace GalviNia.message.id
{
    /// <summary>
    /// Enumerador que define os tipos de estatisticas encontrados em um relatorio
    /// </summary>
    public static class IStatisticsType
    {
        /// <summary>
        /// Each value is a distinct power of two, so several statistics types can be combined in
        /// one bitmask.
        /// </summary>
        public const int STATISTICS_SMS = 1;
        public const int STATISTICS_GSM = 2;
        public const int STATISTICS_ETH = 4;
        public const int STATISTICS_COM = 8;
        public const int STATISTICS_ZIGBEE = 16;
        public const int STATISTICS_BLE = 32;

    }
}
